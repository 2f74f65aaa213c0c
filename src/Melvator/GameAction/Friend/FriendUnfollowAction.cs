/*
 * Client-side request for unfollowing a user; UnfollowUserId carries the target, and Execute
 * changes nothing locally and returns ResultType.RunOnServer.
 */
namespace Melvator.GameAction.Friend
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 팔로우를 끊는다. 상대의 팔로워 목록도 바뀌므로 서버가 처리한다.
    /// </summary>
    [ActionInfo(RequestType.Friend_Unfollow,
      typeof(ResponseFollowChange), ActionInfoOption.Default)]
    public class FriendUnfollowAction : ActionBase
    {
        public FriendUnfollowAction(BaseSessionContext context, string unfollowUserId)
          : base(context)
        {
            UnfollowUserId = unfollowUserId;
        }

        public string UnfollowUserId { get; set; }

        /// <summary>
        /// ActionInfo declares ResponseFollowChange as the reply type, yet this method itself only
        /// produces the RunOnServer result.
        /// </summary>
        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
