/*
 * Carries a request to list an item in a shop slot. The request holds the slot index, the item id,
 * the quantity, the asking price and whether to advertise it. Execute changes nothing locally and
 * returns ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type.
 */
using System;

using UnityEngine;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Context;


namespace Melvator.GameAction.UserShop
{
    [ActionInfoAttribute(
        type: RequestType.UserShop_Sell,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopSellAction : ActionBase
    {
        public int Index { get; set; }
        public string ItemID { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }
        public bool IsAdvertise { get; set; }

        /// <summary>
        /// All five values are stored as given, with no range checks on the index, quantity or
        /// price.
        /// </summary>
        public UserShopSellAction(
            BaseSessionContext context,
            int index,
            string itemID,
            int quantity,
            int price,
            bool isAdvertise) : base(context)
        {
            Index = index;
            ItemID = itemID;
            Quantity = quantity;
            Price = price;
            IsAdvertise = isAdvertise;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
