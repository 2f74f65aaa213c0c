/*
 * Records that help was received on one completed box of a user's NPC quest, picked by quest
 * position and box position.
 */
using System;
using Melvator.Farm;
using Melvator.Context;
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.NpcQuest
{
    using Context;
    using Farm;
    using Model;

    [ActionInfo(RequestType.NpcQuest_HelpReceived, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestHelpReceivedAction : ActionBase
	{
		public NpcQuestHelpReceivedAction(BaseSessionContext context, int questId, int index, int boxIndex) : base(context)
		{
			QuestId = questId;
			Index = index;
			BoxIndex = boxIndex;
		}

		public int QuestId { get; set; }

		public int Index { get; set; }

		public int BoxIndex { get; set; }

		public override ResponseBase Execute()
		{
			ResponseBase response = new ResponseBase();
			Melvator.Schema.UserSchema user = this.Context.User;
			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
			{
				return ResultType.NotExistsModel;
			}

			NpcQuestModel quest = user.NpcQuest[Index];

			if (quest.Box == null || BoxIndex >= quest.Box.Count || quest.Box[BoxIndex] == null)
			{
				return ResultType.NotExistsModel;
			}

			BoxInfo box = quest.Box[BoxIndex];

			// A box that is not completed returns NotCompleted before its help state is looked at.
			if (box.Completed == false)
			{
				return ResultType.NotCompleted;
			}

			// IsHelpReceived has three states. Null is rejected as Invalid and true as
			// AlreadyHelped. Only false, the value NpcQuestHelpRequestAction sets, moves on to
			// true.
			if (box.IsHelpReceived.HasValue == false)
			{
				return ResultType.Invalid;
			}

			if (box.IsHelpReceived == true)
			{
				return ResultType.AlreadyHelped;
			}

			box.IsHelpReceived = true;
			response.Result = ResultType.OK;
	        return response;
		}
	}
}
