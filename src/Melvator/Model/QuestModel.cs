/*
 * Stores one quest slot's progress: the quest Id, one counter per mission, the reward flag and a
 * list of visited users. Init sets a new Id and resets all other state, reusing existing lists
 * rather than replacing them, so holders of those lists see the reset.
 */
namespace Melvator.Model
{
    using System.Collections.Generic;
    using Melvator.Data;
    using Melvator.Types;

    public class QuestModel
    {
        /// <summary>
        /// Leaves both lists null until Init runs.
        /// </summary>
        public QuestModel()
        {
        }

        public QuestModel(string id, int missionLength)
        {
            this.Init(id, missionLength);
        }

        public string Id { get; set; }

        public List<int> MissionsCount { get; set; }

        public bool RewardReceived { get; set; }

        public List<string> VisitedUser { get; set; }

        public void Init(string id, int missionLength)
        {
            this.Id = id;
            if (this.MissionsCount == null)
            {
                this.MissionsCount = new List<int>();
            }
            else
            {
                this.MissionsCount.Clear();
            }

            // E.g. missionLength 3 gives [0, 0, 0]; zero or less gives an empty list.
            for (int i = 0; i < missionLength; i++)
            {
                this.MissionsCount.Add(0);
            }

            this.RewardReceived = false;

            if (this.VisitedUser == null)
            {
                this.VisitedUser = new List<string>();
            }
            else
            {
                this.VisitedUser.Clear();
            }
        }
    }
}
