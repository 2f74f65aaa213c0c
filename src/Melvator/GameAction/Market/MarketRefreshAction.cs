/*
 * Sends a Market_Refresh request with the client's farm coin amount and leaves the refresh to the
 * game server, which replies with ResponseMarketList.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Market 
{
	/// <summary>
	/// GameServer `Market_Refresh` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Market_Refresh, typeof(ResponseMarketList))]
	public class MarketRefreshAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public MarketRefreshAction(BaseSessionContext context, int clientCashAmount) : base(context)
		{
			// The amount is stored as given and is not read by the client Execute.
			ClientCashAmount = clientCashAmount;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 농장 코인 재화량
		/// </summary>
		public int ClientCashAmount { get; set; }

		/// <summary>
		/// 마켓 리스트
		/// </summary>
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// Returns RunOnServer without touching the local market list.
			return ResultType.RunOnServer;
		}
	}
}
