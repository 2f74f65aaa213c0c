namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Fetches this week's ranking of one kind for the trophy hall (SeveralRankUI); the server ranks
    /// the players and answers the player's own score and rank with the ranked users.
    /// </summary>
    [ActionInfo(RequestType.Event_FetchSeveralRank,
      typeof(ResponseSeveralRank), ActionInfoOption.Default)]
    public class FetchSeveralRankAction : ActionBase
    {
        public FetchSeveralRankAction(BaseSessionContext context, SeveralRankType rankType) : base(context)
        {
            RankType = rankType;
        }

        public SeveralRankType RankType { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
