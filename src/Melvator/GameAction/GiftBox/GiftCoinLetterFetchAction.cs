/*
 * Client-side request for fetching gift-coin letters from friends; it takes only the context, and
 * Execute returns ResultType.RunOnServer with ResponseGiftCoinLetterList declared as the reply.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
    /// <summary>
    /// 선물 코인 편지를 보낸 친구들. 다른 사용자의 정보라 서버가 답한다.
    /// </summary>
    [ActionInfo(RequestType.GiftLetter_Fetch, typeof(ResponseGiftCoinLetterList))]
    public class GiftCoinLetterFetchAction : ActionBase
    {
        public GiftCoinLetterFetchAction(BaseSessionContext context)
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
