/*
 * Client-side request for helping a withered tree on a visited friend's farm, holding the friend's
 * user id and the tree's object id; Execute returns only ResultType.RunOnServer and does not touch
 * the local user.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.FruitTree
{
    /// <summary>
    /// 방문한 친구 농장의 시든 나무를 도와준다. 친구의 농장이라 서버가 처리한다.
    /// </summary>
    [ActionInfo(RequestType.FruitTree_Help, typeof(ResponseFruitTreeHelp))]
    public class FruitTreeHelpAction : ActionBase
    {
        public FruitTreeHelpAction(BaseSessionContext context, string friendUserId, string objectId)
            : base(context)
        {
            FriendUserId = friendUserId;
            ObjectId = objectId;
        }

        public string FriendUserId { get; set; }
        public string ObjectId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
