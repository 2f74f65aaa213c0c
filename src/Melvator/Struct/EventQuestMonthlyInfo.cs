/*
 * Tracks a monthly event quest in which each mission has its own reward list and reward-received
 * flag. OnProgress adds up counts, IsComplete and the reward queries read that state, and
 * GetCurrentStep finds the first mission whose reward is not taken. The constructor only sets
 * capacities, so Progress needs an entry for a mission before OnProgress or IsComplete indexes it.
 */
using System;
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct
{
    public class EventQuestMonthlyInfo
    {
        public EventQuestMonthlyInfo(int id, int eventId)
        {
            Id = id;
            EventId = eventId;
            Missions = new List<QuestMissionData>(3);
            Rewards = new List<List<RewardData>>(3);
            Progress = new List<int>(3);
            RewardReceived = new List<bool>(3);
        }

        public int Id { get; set; }
        public string Npc { get; set; }
        public int EventId { get; set; }
        public long StartAt { get; set; }
        public long EndAt { get; set; }
        public List<QuestMissionData> Missions { get; set; }
        public List<List<RewardData>> Rewards { get; set; }
        public List<int> Progress { get; set; }
        public List<bool> RewardReceived { get; set; }

        /// <summary>
        /// Counts the leading missions whose reward flag is true and stops at the first false or
        /// missing flag. Example: three missions with flags [true,true,false] give 2, and all three
        /// true give 3.
        /// </summary>
        public int GetCurrentStep()
        {
            int index = 0;
            for (; index < Missions.Count; index++)
            {
                if( RewardReceived.Count > index && RewardReceived[index] )
                    continue;
                break;
            }
            
            return index;
        }

        /// <summary>
        /// Adds count, then clamps to the mission target. When progress lands exactly on the
        /// target, RewardReceived is padded with false so that index exists. Example: target 10,
        /// progress 8 and count 5 make 13, which is clamped to 10, and the flag list is padded.
        /// </summary>
        public void OnProgress(int missionIdx, int count)
        {
            QuestMissionData mission = Missions[missionIdx];

            Progress[missionIdx] += count;

            if (Progress[missionIdx] > mission.Count)
            {
                Progress[missionIdx] = mission.Count;
            }

            if (Progress[missionIdx] == mission.Count)
            {
                while (RewardReceived.Count <= missionIdx)
                    RewardReceived.Add(false);
            }
        }

        /// <summary>
        /// A received reward counts as complete whatever the progress; otherwise progress must
        /// reach the target. An index outside Missions gives false.
        /// </summary>
        public bool IsComplete(int missionIdx)
        {
            if (Missions.Count <= missionIdx || missionIdx < 0)
            {
                return false;
            }

            if (RewardReceived.Count > missionIdx && RewardReceived[missionIdx])
            {
                return true;
            }
                
            int missionCnt = Missions[missionIdx].Count;
            int progress = Progress[missionIdx];

            if (missionCnt > progress)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A flag beyond the list's end reads as not received.
        /// </summary>
        public bool IsRewardReceived(int missionIdx)
        {
            if (RewardReceived.Count <= missionIdx || missionIdx < 0)
            {
                return false;
            }

            return RewardReceived[missionIdx];
        }

        /// <summary>
        /// A missing flag counts as not received; with zero missions it gives true.
        /// </summary>
        public bool IsRewardReceivedAll()
        {
            for (int missionIdx = 0; missionIdx < Missions.Count; missionIdx++)
            {
                if (RewardReceived.Count <= missionIdx)
                {
                    return false;
                }

                bool isGotReward = RewardReceived[missionIdx];

                if (isGotReward == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
