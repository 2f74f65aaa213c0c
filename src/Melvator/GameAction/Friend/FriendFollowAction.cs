/*
 * Carries NewFollowUserId for the Friend_Follow request, which ActionInfo pairs with
 * ResponseFollowChange. Execute does no local work and only returns the RunOnServer result, with
 * RunOnServerType.EmptyClient on the method.
 */
namespace Melvator.GameAction.Friend
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    [ActionInfo(RequestType.Friend_Follow,
      typeof(ResponseFollowChange), ActionInfoOption.Default)]
    public class FriendFollowAction : ActionBase
    {
        public FriendFollowAction(BaseSessionContext context, string newFollowUserId)
          : base(context)
        {
            NewFollowUserId = newFollowUserId;
        }

        public string NewFollowUserId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)Types.ResultType.RunOnServer;
        }
    }
}
