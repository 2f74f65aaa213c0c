/*
 * Sells a quantity of a stored item for game money at a fixed rate. The code checks, in order, the
 * quantity, the item's data, the warehouse holding the item, and the stored count. It then
 * requires the client's Price to equal the server-computed amount. Only after every check passes
 * does it remove the items, credit currency 10100000 and write an item change log, so any failed
 * check leaves the user unchanged.
 */
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;

namespace Melvator.GameAction.User
{
    [ActionInfoAttribute(
        type: RequestType.FloatingUISell,
        responseType: typeof(ResponseBase)
        )]
    public class FloatingTooltipSellAction : ActionBase
    {
        public string ItemId { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }

        public FloatingTooltipSellAction(BaseSessionContext context, string itemId, int quantity, int price) : base(context)
        {
            ItemId = itemId;
            Quantity = quantity;
            Price = price;
        }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();

            var user = Context.User;

            if (Quantity <= 0)
            {
                return ResultType.Invalid;
            }

            ItemData itemData;
            if(!ConstData.Instance.Item.TryGetValue(ItemId, out itemData))
            {
                return ResultType.NotExistsData;
            }

            // An empty or null warehouse id means no warehouse holds this item.
            var warehouseId = user.FindWarehouseId(ItemId);

            if (string.IsNullOrEmpty(warehouseId))
            {
                return ResultType.Invalid;
            }

            var itemLevel = 0;
            var storage = user.Warehouse[warehouseId].Storage;

            // The value read from storage is the stored count of the item, and it is compared
            // against Quantity below.
            if (!storage.TryGetValue(ItemId, out itemLevel))
            {
                return ResultType.NotExistsModel;
            }

            if(Quantity > itemLevel)
            {
                return ResultType.NotEnoughItem;
            }

            // Integer division truncates the per-unit price. For example, GameMoneyMax 12 gives 24
            // / 5 = 4 per unit, so a quantity of 3 earns 12.
            var gameMoneyToEarn = Quantity * (itemData.GameMoneyMax * 2 / 5);

            // The client's expected price must match exactly, so client and server have to use the
            // same formula.
            if (gameMoneyToEarn != Price)
            {
                return ResultType.Invalid;
            }

            user.SpendItem(ItemId, Quantity);
            user.EventSpendItem(GameObject, ItemId, Quantity);

            user.EarnCurrency("10100000", gameMoneyToEarn, string.Empty);
            user.EventEarnCurrency(GameObject, "10100000", gameMoneyToEarn, true);

            string DataObj = Quantity.ToString() + " " + gameMoneyToEarn.ToString();
            // The log records the count before the sale, the change as -Quantity, the count after,
            // and a "quantity money" string.
            Logger.Instance.WriteRdbChangeItemLog(Context, ItemId, itemLevel, -Quantity, user.GetItemCount(ItemId), DataObj);
            response.Result = ResultType.OK;
            return response;
        }
    }
}
