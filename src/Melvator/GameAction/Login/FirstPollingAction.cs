/*
 * Sends a FirstPolling request with no parameters beyond the session context given to the base
 * class. Only the game server runs it, and it answers with ResponseFirstPolling.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `FirstPolling` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.FirstPolling, typeof(ResponseFirstPolling))]
	public class FirstPollingAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public FirstPollingAction(BaseSessionContext context) : base(context)
		{
		}

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// Nothing runs locally, and no user state changes.
			return ResultType.RunOnServer;
		}
	}
}
