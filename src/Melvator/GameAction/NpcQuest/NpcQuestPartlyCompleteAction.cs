/*
 * Carries a partial completion of an NPC quest box: a quest id, quest and box positions, a friend
 * uid and a map from material id to count. Execute changes no local state and only returns
 * RunOnServer, under a RunOnServer attribute with the EmptyClient option.
 */
using System;
using System.Collections.Generic;
using Melvator.Log;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_PartlyComplete, typeof(ResponseNpcQuest), ActionInfoOption.Default)]
	public class NpcQuestPartlyCompleteAction : ActionBase
	{
		public NpcQuestPartlyCompleteAction(BaseSessionContext context, int questId, int index, int boxIndex, 
							string friendUid, Dictionary<string, int> material) : base(context)
		{
			QuestId = questId;
			Index = index;
			BoxIndex = boxIndex;
			FriendUid = friendUid;
			Material = material;
		}

		public int QuestId { get; set; }

		public int Index { get; set; }

		public int BoxIndex { get; set; }
		
		public string FriendUid { get; set; }

		/// <summary>
		/// The map is only stored here and is not read by Execute.
		/// </summary>
		public Dictionary<string, int> Material { get; set; }

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
            return ResultType.RunOnServer;
		}
	}
}
