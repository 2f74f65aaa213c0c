/*
 * The user's adventure (airship) quest: the orders it asks for, its rewards, the rewards the last
 * run ended with, and the time the airship arrives and the quest starts.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Util;

namespace Melvator.Struct
{
	public class AdvInfo
	{
		public int AdvId { get; set; }

		public List<AdvQuestPartInfo> Orders { get; set; }

		/// <summary>
		/// Timestamp at which the airship arrives and the quest is in progress.
		/// </summary>
		public long StartedAt { get; set; }

		public int RewardExp { get; set; }
		public int RewardGameMoney { get; set; }
		public string RewardMelvatorPointId { get; set; }
		public int RewardMelvatorPoint { get; set; }
		public CountData RewardSpecial { get; set; }

		/// <summary>
		/// The rewards the previous run was completed with; 0 and null when it was not completed.
		/// </summary>
		public int RewardQPComplete { get; set; }
		public CountData RewardSpecialComplete { get; set; }

		public bool IsInProgress()
		{
			return Timer.GetTimestamp() >= StartedAt;
		}

		public bool IsCompletedAll()
		{
			return Orders != null && Orders.All(x => x.IsCompleted);
		}
	}
}
