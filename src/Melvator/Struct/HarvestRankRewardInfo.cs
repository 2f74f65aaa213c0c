using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct {
    /// <summary>
    /// The rewards of one ranking range [RankFrom, RankTo] of an event.
    /// </summary>
    public class HarvestRankRewardInfo
    {
        public HarvestRankRewardInfo(int rankFrom, int rankTo)
        {
            RankFrom = rankFrom;
            RankTo = rankTo;
            Rewards = new List<RewardData>();
        }

        public int RankFrom { get; set; }
        public int RankTo { get; set; }
        public List<RewardData> Rewards { get; set; }
    }
}
