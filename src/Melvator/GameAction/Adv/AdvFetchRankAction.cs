/*
 * Declares an Adv_FetchRank request, taking no arguments, answered with ResponseAdvRank; Execute
 * only returns ResultType.RunOnServer, matching its EmptyClient mark.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 모험 순위를 받는다.
	/// </summary>
	[ActionInfo(RequestType.Adv_FetchRank, typeof(ResponseAdvRank), ActionInfoOption.Default)]
	public class AdvFetchRankAction : ActionBase
	{
		public AdvFetchRankAction(BaseSessionContext context) : base(context)
		{
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
