/*
 * Parameterless Friend_FetchHelpRequest action that ActionInfo pairs with
 * ResponseHelpUserPartInfoList. Execute does nothing locally and only returns the RunOnServer
 * result under the EmptyClient option.
 */
namespace Melvator.GameAction.Friend
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    using Schema;

    [ActionInfo(RequestType.Friend_FetchHelpRequest,
      typeof(ResponseHelpUserPartInfoList), ActionInfoOption.Default)]
    public class FriendFetchHelpRequestAction : ActionBase
    {
        public FriendFetchHelpRequestAction(BaseSessionContext context) : base(context) { }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)Types.ResultType.RunOnServer;
        }
    }
}
