/*
 * Carries the Uids list for the Friend_InfoList request, which ActionInfo pairs with
 * ResponseUserPartInfoList. Execute does no local work and only returns the RunOnServer result,
 * with RunOnServerType.EmptyClient on the method.
 */
namespace Melvator.GameAction.Friend
{
    using System.Collections.Generic;

    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;

    [ActionInfo(RequestType.Friend_InfoList,
      typeof(ResponseUserPartInfoList), ActionInfoOption.Default)]
    public class FriendInfoListAction : ActionBase
    {
        public FriendInfoListAction(BaseSessionContext context, List<string> uids)
          : base(context)
        {
            Uids = uids;
        }

        public List<string> Uids { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)Types.ResultType.RunOnServer;
        }
    }
}
