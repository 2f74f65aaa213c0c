/*
 * Sends the accept request for one gift; ActionInfo pairs it with a gift box list response, and
 * the client only carries the gift id.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
    /// <summary>
    /// 선물함의 선물 하나를 받는다. 랜덤 상자의 내용은 서버가 정한다.
    /// </summary>
    [ActionInfo(RequestType.GiftBox_Accept, typeof(ResponseGiftBoxList))]
    public class GiftBoxAcceptAction : ActionBase
    {
        public GiftBoxAcceptAction(BaseSessionContext context, long giftId)
            : base(context)
        {
            GiftId = giftId;
        }

        public long GiftId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            // No result is computed locally; RunOnServer is returned.
            return ResultType.RunOnServer;
        }
    }
}
