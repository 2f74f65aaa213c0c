using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
    /// <summary>
    /// 선물함의 받지 않은 선물을 모두 받는다. 랜덤 상자의 내용은 서버가 정한다.
    /// </summary>
    [ActionInfo(RequestType.GiftBox_AcceptAll, typeof(ResponseGiftBoxList))]
    public class GiftBoxAcceptAllAction : ActionBase
    {
        public GiftBoxAcceptAllAction(BaseSessionContext context)
            : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
