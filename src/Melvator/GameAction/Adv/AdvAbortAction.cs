/*
 * Declares through ActionInfo an Adv_Abort request answered with ResponseAdvQuest; Execute has no
 * client-side logic and only returns ResultType.RunOnServer, matching its EmptyClient mark.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 채운 주문이 없는 모험을 그만두고 새 모험을 기다린다.
	/// </summary>
	[ActionInfo(RequestType.Adv_Abort, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvAbortAction : ActionBase
	{
		public AdvAbortAction(BaseSessionContext context) : base(context)
		{
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
