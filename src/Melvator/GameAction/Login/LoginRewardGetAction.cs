/*
 * Asks for the login reward with no parameters. The game server does the work, and the client
 * Execute only returns RunOnServer, so the response type stays plain ResponseBase.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `LoginReward_Get` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.LoginReward_Get, typeof(ResponseBase))]
	public class LoginRewardGetAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public LoginRewardGetAction(BaseSessionContext context) : base(context)
		{
		}

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			return ResultType.RunOnServer;
		}
	}
}
