/*
 * Builds a Polling request from a full-sync flag and a locale string and hands its execution to
 * the game server, which returns ResponsePolling.
 */
using System;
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
	/// GameServer `Polling` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Polling, typeof(ResponsePolling))]
	public class PollingAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public PollingAction(BaseSessionContext context, bool fullSync, string locale) : base(context)
		{
			// Both values are stored unchanged and passed through without validation.
			FullSync = fullSync;
			Locale = locale;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// Copy 하지 않고 Original Data 를 Polling 해서 보내는가?
		/// </summary>
		public bool FullSync { get; set; }
		/// <summary>
		/// Cms Message locale
		/// </summary>
		public string Locale { get; set; }
		
		// Public Method
		// ------------------------------
        [RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// Neither FullSync nor Locale is read here, because execution happens on the server.
			return ResultType.RunOnServer;
		}
	}
}
