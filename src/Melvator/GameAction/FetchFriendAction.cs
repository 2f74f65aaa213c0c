/*
 * Carries FriendUserId for the FetchFriend request, which ActionInfo pairs with ResponseFriend.
 * Execute does no local work and only returns the RunOnServer result, and the method is marked
 * with the EmptyClient option.
 */
namespace Melvator.GameAction
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;

    [ActionInfo(RequestType.FetchFriend,
      typeof(ResponseFriend), ActionInfoOption.Default)]
    public class FetchFriendAction : ActionBase
    {
        public FetchFriendAction(BaseSessionContext context, string friendUserId)
          : base(context)
        {
            FriendUserId = friendUserId;
        }

        public string FriendUserId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)Types.ResultType.RunOnServer;
        }
    }
}
