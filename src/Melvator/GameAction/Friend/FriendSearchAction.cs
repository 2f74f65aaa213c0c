/*
 * Client-side request for finding another user by id; FriendId is kept as passed and Execute only
 * answers ResultType.RunOnServer.
 */
namespace Melvator.GameAction.Friend
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 아이디로 다른 사용자를 찾는다. 다른 사용자의 정보라 서버가 답한다.
    /// </summary>
    [ActionInfo(RequestType.Friend_Search,
      typeof(ResponseUserPartInfoList), ActionInfoOption.Default)]
    public class FriendSearchAction : ActionBase
    {
        public FriendSearchAction(BaseSessionContext context, string friendId)
          : base(context)
        {
            FriendId = friendId;
        }

        public string FriendId { get; set; }

        /// <summary>
        /// Marked RunOnServer with EmptyClient; the method holds no search logic and touches no
        /// user state.
        /// </summary>
        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
