/*
 * Requests extending the user's shop. It carries no parameters besides the context. Execute
 * changes nothing locally and returns ResultType.RunOnServer under the RunOnServer attribute with
 * the EmptyClient type.
 */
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
        type: RequestType.UserShop_Extend,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopExtendAction : ActionBase
    {
        public UserShopExtendAction(BaseSessionContext context) : base(context)
        {
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
