/*
 * Holds two ranking lists, group and world, each paired with the caller's rank in it. The world
 * side also carries a percent value, and each side has its own RankShowType.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Response
{
	public class ResponseEventHarvestRanking : ResponseBase
	{
		public ResponseEventHarvestRanking() { }

		public List<EventUserPartInfo> GroupUserInfo { get; set; }
		public List<EventUserPartInfo> WorldUserInfo { get; set; }
		public int MyGroupRank { get; set; }
		public int MyWorldRank { get; set; }
		public int WorldRankPercent { get; set; }
		public RankShowType WorldRankShowType { get; set; }
		public RankShowType GroupRankShowType { get; set; }
	}
}
