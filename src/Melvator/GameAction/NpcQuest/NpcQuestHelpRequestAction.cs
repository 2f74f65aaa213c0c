/*
 * Opens a help request for one box of a user's NPC quest. It resets the box's help flag to false
 * and queues a request record on the shared Farm.User instance. It then returns RunOnServer.
 */
using Melvator.Farm;
using Melvator.Context;
using Melvator.Schema;
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Util;
using Melvator.Model;
using Melvator.Types;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_HelpRequest, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestHelpRequestAction : ActionBase
	{
		public NpcQuestHelpRequestAction(BaseSessionContext context, string helpParamValue, int questIdx, int boxIdx) : base(context)
		{
			HelpParamValue = helpParamValue;
			QuestIdx = questIdx;
			BoxIdx = boxIdx;
		}

		public string HelpParamValue { get; set; }

		public int QuestIdx { get; set; }

		public int BoxIdx { get; set; }

		[RunOnServer(RunOnServerType.ServerOverrides)]
		public override ResponseBase Execute()
		{
			Melvator.Schema.UserSchema user = this.Context.User;
			if (user.NpcQuest == null || QuestIdx >= user.NpcQuest.Count || user.NpcQuest[QuestIdx] == null)
			{
				return ResultType.Invalid;
			}
			
			NpcQuestModel quest = user.NpcQuest[QuestIdx];

			if (quest.Box == null || BoxIdx >= quest.Box.Count || quest.Box[BoxIdx] == null)
			{
				return ResultType.Invalid;
			}

			BoxInfo box = quest.Box[BoxIdx];
			// False rather than null is what lets the later help-received request pass its
			// HasValue check. A box already marked true is reset here too.
			box.IsHelpReceived = false;

			// The record carries HelpParamValue exactly as it was sent, an empty UserId and
			// IsProvideUserInfo set to true.
			UserHelpRequestInfo info = new UserHelpRequestInfo() {
				HelpRequestType = HelpRequestType.NpcQuest,
				HelpParamValue = HelpParamValue,
				IsProvideUserInfo = true,
				UserId = string.Empty
			};
			Farm.User.Instance.ReceivedHelpRequests.Add(info);
			return ResultType.RunOnServer;
		}
	}
}
