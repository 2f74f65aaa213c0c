namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;

    /// <summary>
    /// Fetches the cooperative event's player ranking; the server ranks the players and answers
    /// the player's own rank with the ranked users.
    /// </summary>
    [ActionInfo(RequestType.EventCowork_FetchRanking,
      typeof(ResponseSeveralRank), ActionInfoOption.Default)]
    public class CoworkFetchRanking : ActionBase
    {
        public CoworkFetchRanking(BaseSessionContext context, EventInfo eventInfo, string locale) : base(context)
        {
            EventInfo = eventInfo;
            Locale = locale;
        }

        public EventInfo EventInfo { get; set; }
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
