/*
 * Asks the game server to refresh advertisements, with a flag that forces the refresh. Only the
 * server executes it, and it answers with ResponseRefreshAdvertisement.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `Advertisement_Refresh` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Advertisement_Refresh, typeof(ResponseRefreshAdvertisement))]
	public class RefreshAdvertisement : ActionBase 
	{
		// Constructor
		// ------------------------------
		public RefreshAdvertisement(BaseSessionContext context, bool isInstantRefresh) : base(context)
		{
			// When true, the refresh is forced whatever else holds.
			IsInstantRefresh = isInstantRefresh;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 무조건 Refresh 할 것인지에 대한 flag
		/// </summary>
		public bool IsInstantRefresh { get; set; }

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() 
        {
            // The client never reads IsInstantRefresh.
            return ResultType.RunOnServer;
		}
	}
}
