/*
 * Sends the gift box buy request, which carries no arguments beyond the session context;
 * ActionInfo pairs it with a gift content response.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
    /// <summary>
    /// 선물 코인으로 뽑기 상자를 산다. 상자 내용은 서버가 뽑는다.
    /// </summary>
    [ActionInfo(RequestType.GiftBoxBuy, typeof(ResponseGiftContent))]
    public class GiftBoxBuyAction : ActionBase
    {
        public GiftBoxBuyAction(BaseSessionContext context)
            : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            // Returns RunOnServer without any local work.
            return ResultType.RunOnServer;
        }
    }
}
