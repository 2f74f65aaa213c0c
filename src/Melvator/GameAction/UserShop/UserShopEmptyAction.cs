/*
 * Carries the index of one of the user's shop slots to clear. Execute changes nothing locally and
 * returns ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type.
 */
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
        type: RequestType.UserShop_Empty,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopEmptyAction : ActionBase
    {
        public int SlotIndex { get; set; }

        public UserShopEmptyAction(BaseSessionContext context, int slotIndex) : base(context)
        {
            SlotIndex = slotIndex;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
