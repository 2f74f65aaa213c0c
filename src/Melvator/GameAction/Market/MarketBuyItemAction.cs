/*
 * Buys the item in one market slot on the client. It validates the slot, checks warehouse room,
 * charges the slot price in a fixed currency id, grants the item and marks the slot purchased.
 * Every check runs before any spending, so a failed request leaves currency and items unchanged.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Market 
{
	/// <summary>
	/// GameServer `Market_BuyItem` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Market_BuyItem, typeof(ResponseBase))]
	public class MarketBuyItemAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public MarketBuyItemAction(BaseSessionContext context, int slotIdx) : base(context)
		{
			SlotIdx = slotIdx;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 슬롯 인덱스
		/// </summary>
		public int SlotIdx { get; set; }

		// Public Method
		// ------------------------------
		public override ResponseBase Execute() {
			ResponseBase response = new ResponseBase();
			var user = Context.User;

			if(user.Market == null || user.Market.Count <= 0)
				return ResultType.Invalid;
			// The index must lie in 0..Count-1 and the slot must hold data. For example, with 6
			// slots, SlotIdx 6 returns NotExistsModel.
			if(SlotIdx < 0 || SlotIdx >= user.Market.Count || user.Market[SlotIdx].Data == null)
				return ResultType.NotExistsModel;

			var marketModel = user.Market[SlotIdx];

			// Each slot can be bought once; a repeat request returns AlreadyCompleted before any
			// charge.
			if(marketModel.IsPurchased)
				return ResultType.AlreadyCompleted;

			ItemData itemData;
			// Item ids that are missing from the ConstData item table are rejected.
			if(!ConstData.Instance.Item.TryGetValue(marketModel.Data.DataId, out itemData))
				return ResultType.NotExistsData;

			string warehouseItemId = string.Empty;
			// Room is checked before payment, so a full warehouse refuses the purchase without
			// charging and sends back the id of the blocking warehouse.
			if(!Context.User.CheckEarnItem(marketModel.Data.DataId, marketModel.Data.Count, out warehouseItemId, true)) {
				response.CapacityFullWarehouseId = warehouseItemId;
				response.Result = ResultType.FullStorage;
				return response;
			}
			
			var spendCash = marketModel.Price;
			// If SpendCurrency returns false, the method returns at once, and the item is never
			// granted.
			if(!user.SpendCurrency("10100000", spendCash, "market_buyItem")) 
				return ResultType.NotEnoughGameMoney;

			user.EventSpendCurrency(GameObject, "10100000", spendCash);

			// The CheckEarnItem call above is the room check for this grant, so the two calls must
			// keep this order.
			user.EarnItem(marketModel.Data.DataId, marketModel.Data.Count, false);
			user.EventEarnItem(GameObject, marketModel.Data.DataId, marketModel.Data.Count);

			// Set only after both payment and grant have happened, so later requests for this slot
			// stop at the IsPurchased check.
			marketModel.IsPurchased = true;
			response.Result = ResultType.OK;
			return response;
		}
	}
}
