/*
 * Declares an Adv_FirstCreate request answered with ResponseAdvQuest; Execute has no client-side
 * logic and only returns ResultType.RunOnServer, matching its EmptyClient mark.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 첫 모험을 만든다.
	/// </summary>
	[ActionInfo(RequestType.Adv_FirstCreate, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvFirstCreateAction : ActionBase
	{
		public AdvFirstCreateAction(BaseSessionContext context) : base(context)
		{
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
