/*
 * Request with no parameters beyond the session context. Execute only returns RunOnServer, and the
 * count comes back in the ResponseEventFriendInviteCount named by the ActionInfo attribute.
 */
namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 초대한 친구 수. 서버가 센다.
    /// </summary>
    [ActionInfo(RequestType.EventFriendInvite_GetCount,
      typeof(ResponseEventFriendInviteCount), ActionInfoOption.Default)]
    public class FriendInviteGetCountAction : ActionBase
    {
        /// <summary>
        /// Needs nothing beyond the session context.
        /// </summary>
        public FriendInviteGetCountAction(BaseSessionContext context)
          : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
