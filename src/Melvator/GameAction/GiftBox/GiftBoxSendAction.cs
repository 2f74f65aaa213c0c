/*
 * Client-side request for sending a gift to another user's gift box: GiftInfo describes the gift
 * and TargetUserId names the recipient, and Execute returns ResultType.RunOnServer without
 * touching local state.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
    /// <summary>
    /// 친구의 선물함에 선물을 보낸다. 친구의 선물함이라 서버가 처리한다.
    /// </summary>
    [ActionInfo(RequestType.GiftBox_Send, typeof(ResponseGiftSend))]
    public class GiftBoxSendAction : ActionBase
    {
        public GiftBoxSendAction(BaseSessionContext context, GiftInfo giftInfo, string targetUserId)
            : base(context)
        {
            GiftInfo = giftInfo;
            TargetUserId = targetUserId;
        }

        public GiftInfo GiftInfo { get; set; }
        public string TargetUserId { get; set; }

        /// <summary>
        /// ResponseGiftSend is the declared reply type, but this method produces only the
        /// RunOnServer result.
        /// </summary>
        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
