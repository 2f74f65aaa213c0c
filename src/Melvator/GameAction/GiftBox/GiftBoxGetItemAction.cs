/*
 * Moves the user's GiftBoxItem list into their inventory on an all-or-nothing basis. A first loop
 * gathers only the Item entries so that CheckEarnItemList can test storage for all of them
 * together. A second loop grants every entry by ObjectType, and the list is set to null only after
 * that.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.GiftBox
{
    /// <summary>
    /// 펠리컨이 배달한 뽑기 상자(GiftBoxItem)의 내용을 모두 받는다. 창고에 다 들어가지 않으면 아무것도 받지 않는다.
    /// </summary>
    [ActionInfo(RequestType.GiftBoxGetItem, typeof(ResponseBase))]
    public class GiftBoxGetItemAction : ActionBase
    {
        public GiftBoxGetItemAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = Context.User;
            List<DataInfo> items = user.GiftBoxItem;
            // A null or empty list is Invalid, and a repeat call after a successful one also gets
            // Invalid.
            if (items == null || items.Count <= 0)
            {
                return ResultType.Invalid;
            }

            List<string> itemIds = new List<string>();
            List<int> counts = new List<int>();
            foreach (DataInfo item in items)
            {
                // Only Item entries go into the capacity check; the other types are not checked
                // here.
                if (item.ObjectType == ObjectType.Item)
                {
                    itemIds.Add(item.DataId);
                    counts.Add(item.Count);
                }
            }
            string capacityFullWarehouseId;
            // When storage is short, the response names the full warehouse and GiftBoxItem is
            // kept, so nothing from the box is granted.
            if (!user.CheckEarnItemList(itemIds, counts, out capacityFullWarehouseId))
            {
                response.CapacityFullWarehouseId = capacityFullWarehouseId;
                response.Result = ResultType.FullStorage;
                return response;
            }

            foreach (DataInfo item in items)
            {
                // Object types outside these four cases grant nothing, and the list is still
                // cleared below.
                switch (item.ObjectType)
                {
                    case ObjectType.Facility:
                        user.EarnDeco(item.DataId, item.Count);
                        break;
                    case ObjectType.Item:
                        user.EarnItem(item.DataId, item.Count);
                        user.EventEarnItem(GameObject, item.DataId, item.Count, false);
                        break;
                    case ObjectType.Cash:
                        // Cash goes through CashHelper with the GIFTCOIN_BOX earn type, and the
                        // event is logged under the fixed id "10200000" rather than item.DataId.
                        CashHelper.GetHelper().EarnCash(Context, item.Count, CashHelper.FreeCashEarnType.GIFTCOIN_BOX);
                        user.EventEarnCurrency(GameObject, "10200000", item.Count, true);
                        break;
                    case ObjectType.Currency:
                        user.EarnCurrency(item.DataId, item.Count, "giftbox");
                        user.EventEarnCurrency(GameObject, item.DataId, item.Count, true);
                        break;
                }
            }
            user.GiftBoxItem = null;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
