/*
 * The user's adventure (airship) quest: the orders it asks for, its rewards, the rewards the last
 * run ended with, and the time the airship arrives and the quest starts.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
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

		/// <summary>
		/// Timestamp at which the quest's time runs out.
		/// </summary>
		public long EndAt { get; set; }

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

		/// <summary>
		/// A slot with a help request ("AdvId:index") among the user's received requests, unless
		/// the user filled it himself.
		/// </summary>
		public bool IsHelpedSlot(int index)
		{
			User user = User.Instance;
			var receiveList = user.IsVisiting ? user.VisitingUserReceivedHelpRequest : user.ReceivedHelpRequests;
			if (receiveList == null)
				return false;
			var helpParamValue = string.Format("{0}:{1}", AdvId, index);
			UserHelpRequestInfo helpInfo = receiveList.Find(x => x.HelpRequestType == HelpRequestType.Adventure && x.HelpParamValue == helpParamValue);
			if (helpInfo != null && !user.IsVisiting && !string.IsNullOrEmpty(helpInfo.UserId) && helpInfo.UserId.Equals(user.UserId))
				return false;
			return helpInfo != null;
		}

		public bool IsCompletedAll()
		{
			return Orders != null && Orders.All(x => x.IsCompleted);
		}
	}
}
