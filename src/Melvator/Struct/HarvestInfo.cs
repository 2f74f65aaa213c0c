/*
 * Holds one user's standing in an event: EP, submit count, group and world ranks, group id,
 * whether rank rewards were given, and display settings.
 */
using System.ComponentModel;
using Melvator.Types;

namespace Melvator.Struct
{
	public class HarvestInfo
	{
		public HarvestInfo() { }

		/// <summary>
		/// Both ranks start at -1 to match their DefaultValue, EP and submit count at 0, and the
		/// reward flag at false. The parameterless constructor leaves both ranks at 0.
		/// </summary>
		public HarvestInfo(int eventNumber, string groupId)
		{
			EventNumber = eventNumber;
			EP = 0;
			SubmitItemCount = 0;
			RankGroup = -1;
			RankWorld = -1;
			GroupId = groupId;
			IsRankRewardGiven = false;
		}

		public int EventNumber { get; set; }
		public int EP { get; set; }
		public int SubmitItemCount { get; set; }

		[DefaultValue(-1)]
		public int RankGroup { get; set; }

		[DefaultValue(-1)]
		public int RankWorld { get; set; }

		public string GroupId { get; set; }
		public bool IsRankRewardGiven { get; set; }
		public int WorldRankPercent { get; set; }
		public RankShowType WorldRankShowType { get; set; }
		public RankShowType GroupRankShowType { get; set; }
	}
}
