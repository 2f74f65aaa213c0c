/*
 * Lets the user spend cash to make one NPC quest ready at once. The remaining wait is the larger
 * of the client's figure and the server's own. It is turned into a cash cost scaled by the
 * NpcQuestInstCallFactor setting, and on payment the quest's StartedAt is moved into the past.
 */
using System;
using Melvator.Context;
using Melvator.Response;
using Melvator.Data;
using Melvator.Util;
using Melvator.Types;
using Melvator.Attribute;
using Melvator.Network;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_CallInst, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestInstantCallAction : ActionBase
	{
		public NpcQuestInstantCallAction(BaseSessionContext context, int index, int clientRemains) : base(context)
		{
			Index = index;
			ClientRemains = clientRemains;
		}

		public int Index { get; set; }

		public int ClientRemains { get; set; }

		public override ResponseBase Execute()
		{
			ResponseBase response = new ResponseBase();
			
			Melvator.Schema.UserSchema user = this.Context.User;
			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
			{
				return ResultType.Invalid;
			}

			long now = Melvator.Util.Timer.GetTimestamp();

			Melvator.Model.NpcQuestModel quest = user.NpcQuest[Index];

			int remains = ClientRemains;
			// StartedAt holds the future time the quest becomes ready (NpcQuestHelper adds a delay
			// to now), so this is the wait left minus a network tolerance. The server figure is
			// used only when it is larger: client 100 and server 130 gives 130, capped to the int
			// range.
			long serverRemains = quest.StartedAt - now - Define.NetworkToleranceSeconds;
			if (serverRemains > remains)
			{
				remains = (int)Math.Min(serverRemains, (long)int.MaxValue);
			}
			float factor = SettingData.GetSettingValueAsFloat("NpcQuestInstCallFactor", 1.0f);
			int earnCash = Melvator.Util.Calculator.TimeToCashValue(remains, true, factor);
			// A cost of zero skips spending entirely, and the quest is still moved forward.
			if (earnCash > 0)
			{
                if (CashHelper.GetHelper().SpendCash(this.Context, earnCash, CashHelper.CashSpendType.NPC_QUEST_INST_CALL) == false)
				{
 					return ResultType.NotEnoughCash;
                }

				user.EventSpendCurrency(this.GameObject, "10200000", earnCash);
			}

			// The same tolerance shift places StartedAt just before now, so the quest reads as
			// already started.
			quest.StartedAt = now - Define.NetworkToleranceSeconds;
 			response.Result = ResultType.OK;
			return response;
		}
	}
}
