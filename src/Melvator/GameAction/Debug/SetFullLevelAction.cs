namespace Melvator.GameAction.Debug
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Cheat: raises the player to the top level with the tutorial finished. The client reconnects
    /// afterwards to load the changed user.
    /// </summary>
    [ActionInfo(RequestType.SetFullLevel,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class SetFullLevelAction : ActionBase
    {
        public SetFullLevelAction(BaseSessionContext context) : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
