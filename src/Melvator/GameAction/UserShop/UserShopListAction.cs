/*
 * Asks for the shop slot list of the user id being visited. Execute changes nothing locally and
 * returns ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type, and
 * the answer is a ResponseUserShopList.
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
        type: RequestType.UserShop_List,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopListAction : ActionBase
    {
        public string VisitingUserId { get; set; }

        public UserShopListAction(BaseSessionContext context, string visitingUserId) : base(context)
        {
            VisitingUserId = visitingUserId;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
