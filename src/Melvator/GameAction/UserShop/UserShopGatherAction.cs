/*
 * Carries the index of a shop slot to gather from. Execute changes nothing locally and returns
 * ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type, and the answer
 * is a ResponseUserShopList.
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
using Melvator.Data;

namespace Melvator.GameAction.UserShop
{
    [ActionInfoAttribute(
        type: RequestType.UserShop_Gather,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopGatherAction : ActionBase
    {
        public int Index { get; set; }

        public UserShopGatherAction(BaseSessionContext context, int index) : base(context)
        {
            Index = index;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
