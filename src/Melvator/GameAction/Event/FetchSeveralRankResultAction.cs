/*
 * Request for one user's ranking result of last week, chosen by UserId. Execute only returns
 * RunOnServer, and the answer arrives as a ResponseSeveralRankResult.
 */
namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 한 사용자의 지난 주 순위 결과(트로피). 서버가 답한다.
    /// </summary>
    [ActionInfo(RequestType.Event_FetchSeveralRankResult,
      typeof(ResponseSeveralRankResult), ActionInfoOption.Default)]
    public class FetchSeveralRankResultAction : ActionBase
    {
        public FetchSeveralRankResultAction(BaseSessionContext context, string userId)
          : base(context)
        {
            UserId = userId;
        }

        /// <summary>
        /// Stored as given; nothing here checks that it names an existing user.
        /// </summary>
        public string UserId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
