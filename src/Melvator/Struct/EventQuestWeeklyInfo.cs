/*
 * Tracks a weekly event quest with missions, per-mission progress, stored completion flags,
 * rewards, story entries and one reward-received flag. OnProgress grows Progress on demand, and
 * GetProgress and IsComplete read it. TrySetComplete copies IsComplete's result into IsCompleted,
 * which GetCurrentStep reads. IsCompleteAll works from progress, not from the stored flags.
 */
using System;
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct
{
    public class EventQuestWeeklyInfo
    {
        public EventQuestWeeklyInfo(int id, int eventId)
        {
            this.Id = id;
            this.EventId = eventId;
            Missions = new List<QuestMissionData>();
            IsCompleted = new List<bool>();
            Rewards = new List<RewardData>();
            Story = new List<StoryData>();
            Progress = new List<int>();
            RewardReceived = false;
        }

        public int Id { get; set; }
        public string Npc { get; set; }
        public int EventId { get; set; }
        public long StartAt { get; set; }
        public long EndAt { get; set; }
        public List<QuestMissionData> Missions { get; set; }
        public List<bool> IsCompleted { get; set; }
        public List<RewardData> Rewards { get; set; }
        public List<StoryData> Story { get; set; }
        public List<int> Progress { get; set; }
        public bool RewardReceived { get; set; }

        /// <summary>
        /// Returns the index of the first false flag in IsCompleted, or its Count when all are
        /// true; a null list gives 0. Example: [true,false,true] gives 1.
        /// </summary>
        public int GetCurrentStep()
        {
            if (IsCompleted == null)
                return 0;

            for (int missionIdx = 0; missionIdx < IsCompleted.Count; missionIdx++)
            {
                bool isComplete = IsCompleted[missionIdx];
                if (isComplete == false)
                {
                    return missionIdx;
                }
            }
            return IsCompleted.Count;
        }

        /// <summary>
        /// Missions[missionIdx] is read first, so a bad index throws before Progress changes.
        /// Progress is then created or padded with zeros up to the index, and the sum is clamped to
        /// the target. Example: empty Progress, index 2, count 4 and target 3 give [0,0,3].
        /// </summary>
        public void OnProgress(int missionIdx, int count)
        {
            QuestMissionData mission = Missions[missionIdx];
            if (Progress == null)
                Progress = new List<int>();

            while (Progress.Count <= missionIdx)
                Progress.Add(0);

            Progress[missionIdx] = Progress[missionIdx] + count;

            if (Progress[missionIdx] > mission.Count)
            {
                Progress[missionIdx] = mission.Count;
            }
        }

        /// <summary>
        /// An entry that is missing or null reads as 0 progress.
        /// </summary>
        public int GetProgress(int missionIdx)
        {
            if (Progress == null || Progress.Count <= missionIdx)
                return 0;
            return Progress[missionIdx];
        }

        /// <summary>
        /// Gives false on any null list or out-of-range index, and otherwise true once progress
        /// reaches the target.
        /// </summary>
        public bool IsComplete(int missionIdx)
        {
            if (Missions == null || Missions.Count <= missionIdx || missionIdx < 0 || Progress == null || Progress.Count <= missionIdx)
            {
                return false;
            }
            int progress = Progress[missionIdx];
            int missionCnt = Missions[missionIdx].Count;

            return progress >= missionCnt;
        }

        /// <summary>
        /// Only overwrites an existing slot and never grows IsCompleted, so the slot must already
        /// be there; it can also set a slot back to false.
        /// </summary>
        public void TrySetComplete(int missionIdx)
        {
            if (IsCompleted == null || IsCompleted.Count <= missionIdx || missionIdx < 0)
                return;

            IsCompleted[missionIdx] = IsComplete(missionIdx);
        }

        /// <summary>
        /// With zero missions it gives true.
        /// </summary>
        public bool IsCompleteAll()
        {
            for (int missionIdx = 0; missionIdx < Missions.Count; missionIdx++)
            {
                if (IsComplete(missionIdx) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new dictionary on each call, keyed by StoryData.Id; Dictionary.Add throws
        /// ArgumentException on a duplicate Id.
        /// </summary>
        public Dictionary<string, StoryData> GetStoryDict()
        {
            Dictionary<string, StoryData> dict = new Dictionary<string, StoryData>();

            for (int idx = 0; idx < Story.Count; idx++)
            {
                StoryData item = Story[idx];
                dict.Add(item.Id, item);
            }

            return dict;
        }
    }
}
