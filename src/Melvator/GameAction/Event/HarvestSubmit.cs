namespace Melvator.GameAction.Event
{
    using System.Collections.Generic;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;

    /// <summary>
    /// Hands the chosen items in to the harvest festival for event points. The server spends the
    /// items, adds the points and ranks the player, and answers the changes.
    /// </summary>
    [ActionInfo(RequestType.EventHarvest_Submit,
      typeof(ResponseEventHarvestSubmit), ActionInfoOption.Default)]
    public class HarvestSubmit : ActionBase
    {
        public HarvestSubmit(BaseSessionContext context, EventInfo eventInfo, List<DataInfo> items, string locale) : base(context)
        {
            EventInfo = eventInfo;
            Items = items;
            Locale = locale;
        }

        public EventInfo EventInfo { get; set; }
        public List<DataInfo> Items { get; set; }
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
