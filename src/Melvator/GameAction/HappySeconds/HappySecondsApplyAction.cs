/*
 * Client-side request for applying today's happy seconds to facility production; it takes no
 * parameters, and Execute only returns ResultType.RunOnServer, so no production time changes
 * locally.
 */
namespace Melvator.GameAction.HappySeconds
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 施設の生産時間を今日のハッピー秒だけ短縮する。秒数はサーバーが決める。
    /// </summary>
    [ActionInfo(RequestType.HappySeconds_Apply, typeof(ResponseHappySeconds), ActionInfoOption.Default)]
    public class HappySecondsApplyAction : ActionBase
    {
        public HappySecondsApplyAction(BaseSessionContext context) : base(context) { }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
