/*
 * Pays cash to start a waiting adventure quest at once. Execute reads the user's AdvQuest and
 * prices the time left before its start with Calculator.TimeToCashValue. It spends that cash, then
 * moves the quest's start to now while keeping the quest's length.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 기다리는 비행선을 캐시로 바로 부른다. 남은 시간의 캐시를 내고, 퀘스트는 지금 시작한다.
	/// </summary>
	[ActionInfo(RequestType.Adv_InstanceCall, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvInstanceCallAction : ActionBase
	{
		public AdvInstanceCallAction(BaseSessionContext context, int clientRemains) : base(context)
		{
			ClientRemains = clientRemains;
		}

		// 클라이언트가 본 남은 시간(초)
		public int ClientRemains { get; set; }

		public override ResponseBase Execute()
		{
			UserSchema user = Context.User;
			AdvInfo quest = user.AdvQuest;
			long now = Timer.GetTimestamp();
			// A missing quest, or one for which IsInProgress returns true, answers
			// AlreadyCompleted before any cash moves.
			if (quest == null || quest.IsInProgress())
			{
				return ResultType.AlreadyCompleted;
			}

			// StartedAt minus now is the wait that is left. Cash is spent before the quest
			// changes, so a NotEnoughCash answer leaves the quest as it was.
			int cash = Calculator.TimeToCashValue((int)(quest.StartedAt - now));
			if (cash > 0)
			{
				if (!CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.ADV_INST_COMP))
				{
					return ResultType.NotEnoughCash;
				}
				user.EventSpendCurrency(GameObject, "10200000", cash);
			}

			// EndAt is built from the old StartedAt, so it must be set before StartedAt is
			// overwritten. Example: StartedAt now+600 and EndAt now+4200 give a length of 3600, so
			// EndAt becomes now+3600.
			quest.EndAt = now + (quest.EndAt - quest.StartedAt);
			quest.StartedAt = now;
			return new ResponseAdvQuest { Result = ResultType.OK, AdvQuest = quest };
		}
	}
}
