namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;

    /// <summary>
    /// Fetches the harvest festival's group and world rankings with the player's own ranks; only
    /// the server knows the other players.
    /// </summary>
    [ActionInfo(RequestType.EventHarvest_FetchRanking,
      typeof(ResponseEventHarvestRanking), ActionInfoOption.Default)]
    public class HarvestFetchRanking : ActionBase
    {
        public HarvestFetchRanking(BaseSessionContext context, EventInfo eventInfo, string locale) : base(context)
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
