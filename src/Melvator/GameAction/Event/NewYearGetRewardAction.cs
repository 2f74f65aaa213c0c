namespace Melvator.GameAction.Event
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Trades one of each collected new year character for the event's reward. The reward is
    /// drawn by the server, which answers the new collection and completion count.
    /// </summary>
    [ActionInfo(RequestType.EventNewYear_GetReward,
      typeof(ResponseEventNewYear), ActionInfoOption.Default)]
    public class NewYearGetRewardAction : ActionBase
    {
        public NewYearGetRewardAction(BaseSessionContext context) : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
