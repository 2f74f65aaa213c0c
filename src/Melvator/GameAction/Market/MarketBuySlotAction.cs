/*
 * Asks the game server to buy a market slot. No index or price is sent, and the server answers
 * with ResponseMarket.
 */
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
	/// GameServer `Market_BuySlot` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Market_BuySlot, typeof(ResponseMarket))]
	public class MarketBuySlotAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public MarketBuySlotAction(BaseSessionContext context) : base(context)
		{
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// Nothing runs on the client.
			return ResultType.RunOnServer;
		}
	}
}
