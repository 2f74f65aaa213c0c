/*
 * Holds one user's state in a cowork event: EP, submit count, rank values and reward tracking.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Types;

namespace Melvator.Struct
{
	public class CoworkInfo
	{
		public CoworkInfo() { }

		/// <summary>
		/// Starts with zero EP and submits, Rank -1 to match its DefaultValue, and empty reward
		/// collections. The parameterless constructor leaves the collections null.
		/// </summary>
		public CoworkInfo(int eventNumber)
		{
			EventNumber = eventNumber;
			EP = 0;
			SubmitCount = 0;
			Rank = -1;
			HasUniqueReward = new HashSet<string>();
			GetAfterReward = new Dictionary<string, int>();
		}

		public int EventNumber { get; set; }
		public int EP { get; set; }
		public int SubmitCount { get; set; }

		[DefaultValue(-1)]
		public int Rank { get; set; }
		public int RankPercent { get; set; }
		public RankShowType RankShowType { get; set; }

		public HashSet<string> HasUniqueReward { get; set; }
		public Dictionary<string, int> GetAfterReward { get; set; }
	}
}
