/*
 * Sends a Reconnect request with a session id and leaves all of the work to the game server, which
 * answers with ResponseReconnect. Its namespace is Melvator.GameAction.Reconnect.Login, not the
 * one the other login actions use, so callers must import that namespace.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Reconnect.Login 
{
	/// <summary>
	/// GameServer `Reconnect` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Reconnect, typeof(ResponseReconnect))]
	public class ReconnectAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public ReconnectAction(BaseSessionContext context, string sessionId) : base(context)
		{
			// Stored unchanged, so an empty or null id is only seen by the server.
			SessionId = sessionId;
		}

		// Attribute
		// ------------------------------
		/// <summary>
        /// GameServer 에서 매치 정보를 찾기위한 SessionId
        /// </summary>
		public string SessionId { get; set; }

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() 
        {
            return ResultType.RunOnServer;
		}
	}
}
