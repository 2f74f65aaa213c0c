namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Receives the cash shop event's bonus reward for the tickets gathered; the server decides the
    /// reward and answers it in EventEarnedItem.
    /// </summary>
    [ActionInfo(RequestType.EventCashShop_GetReward,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class CashShopGetRewardAction : ActionBase
    {
        public CashShopGetRewardAction(BaseSessionContext context, string locale) : base(context)
        {
            Locale = locale;
        }

        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
