/*
 * Describes the result of a submission. EPDetail splits earned EP into basic, submit and
 * boost-deco parts and lists rewards. BonusInfo describes one bonus source.
 * ResponseEventHarvestSubmit bundles these with ranks, counts and gift box updates.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Response
{
	public class EPDetail
	{
		public EPDetail()
		{
			// All three EP parts start at zero, so GetEPTotal returns 0 on a fresh instance, and
			// Rewards starts empty rather than null.
			int num = 0;
			EPBoostDeco = num;
			EPSubmit = num;
			EPBasic = num;
			EPTotalPrev = 0;

			Rewards = new List<DataInfo>();
		}

		public int EPBasic { get; set; }
		public int EPSubmit { get; set; }
		public int EPBoostDeco { get; set; }
		public int EPTotalPrev { get; set; }
		public List<DataInfo> Rewards { get; set; }

		/// <summary>
		/// Sums the three parts and leaves out EPTotalPrev; for example basic 10, submit 5 and
		/// boost 3 give 18.
		/// </summary>
		public int GetEPTotal()
		{
			return EPBasic + EPSubmit + EPBoostDeco;
		}

		public int GetEPBasic()
		{
			return EPBasic;
		}

		/// <summary>
		/// Excludes the basic part, so GetEPBasic() + GetEPBonus() always equals GetEPTotal().
		/// </summary>
		public int GetEPBonus()
		{
			return EPSubmit + EPBoostDeco;
		}
	}

	public class BonusInfo
	{
		public BonusInfo()
		{
			DecoId = string.Empty;
			GachaId = 0;
			int num = 0;
			EPBonus = num;
			EPRate = num;
			Count = num;
		}

		public string DecoId { get; set; }
		public int GachaId { get; set; }
		public int Count { get; set; }
		public int EPRate { get; set; }
		public int EPBonus { get; set; }
	}

	public class ResponseEventHarvestSubmit : ResponseBase
	{
		public ResponseEventHarvestSubmit() { }

		public EPDetail EPInfo { get; set; }
		public BonusInfo SubmitInfo { get; set; }
		public BonusInfo BoostDecoInfo { get; set; }
		public int EP { get; set; }
		public int GroupRank { get; set; }
		public int WorldRank { get; set; }
		public int SubmitItemCount { get; set; }
		public int WorldRankPercent { get; set; }
		public RankShowType WorldRankShowType { get; set; }
		public RankShowType GroupRankShowType { get; set; }
		public Dictionary<long, GiftInfo> UpdateGiftBox { get; set; }
	}
}
