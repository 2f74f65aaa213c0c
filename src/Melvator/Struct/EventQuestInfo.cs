/*
 * Holds one event quest with its missions, rewards, per-mission progress and a single
 * reward-received flag, and checks whether every mission target is met. The constructor's sizes
 * are only capacity hints, so all three lists start empty.
 */
using System;
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct
{
    public class EventQuestInfo
    {
        public EventQuestInfo(int id, int eventId)
        {
            Id = id;
            EventId = eventId;
            RewardReceived = false;
            Missions = new List<QuestMissionData>(3);
            Rewards = new List<RewardData>(4);
            Progress = new List<int>(3);
        }

        public int Id { get; set; }
        public string Npc { get; set; }
        public int EventId { get; set; }
        public long StartAt { get; set; }
        public long EndAt { get; set; }
        public List<QuestMissionData> Missions { get; set; }
        public List<RewardData> Rewards { get; set; }
        public List<int> Progress { get; set; }
        public bool RewardReceived { get; set; }

        /// <summary>
        /// Gives false while Progress has fewer entries than Missions; otherwise each progress must
        /// reach its mission Count. Example: targets [5,3] with progress [5,2] give false, and
        /// [5,3] gives true. With no missions it gives true.
        /// </summary>
        public bool IsComplete()
        {
            if (Missions.Count > Progress.Count)
            {
                return false;
            }

            for (int missionIdx = 0; missionIdx < Missions.Count; missionIdx++)
            {
                int missionCnt = Missions[missionIdx].Count;
                int progress = Progress[missionIdx];

                if (missionCnt > progress)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
