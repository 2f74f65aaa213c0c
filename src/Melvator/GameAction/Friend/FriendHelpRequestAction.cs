/*
 * Records a help request for ObjectId locally. Execute appends a UserHelpRequestInfo with
 * IsProvideUserInfo set to false to User.Instance.ReceivedHelpRequests, not to the context's user
 * schema, and returns OK. Unlike the sibling friend actions, it does not return the RunOnServer
 * result.
 */
namespace Melvator.GameAction.Friend
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Farm;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;

    [ActionInfo(RequestType.Friend_HelpRequest,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class FriendHelpRequestAction : ActionBase
    {
        public FriendHelpRequestAction(BaseSessionContext context, string objectId)
          : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            UserHelpRequestInfo info = new UserHelpRequestInfo
            {
                HelpParamValue = ObjectId,
                IsProvideUserInfo = false
            };

            User.Instance.ReceivedHelpRequests.Add(info);

            return (ResponseBase)ResultType.OK;
        }
    }
}
