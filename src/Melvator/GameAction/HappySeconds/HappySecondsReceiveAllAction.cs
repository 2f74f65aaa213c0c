/*
 * Client-side request for receiving all delivered happy seconds at once; it takes no parameters,
 * and Execute returns ResultType.RunOnServer without changing any local entries.
 */
namespace Melvator.GameAction.HappySeconds
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 届いたハッピー秒をまとめて受け取る。受け取った結果はサーバーが返す。
    /// </summary>
    [ActionInfo(RequestType.HappySeconds_ReceiveAll, typeof(ResponseHappySeconds), ActionInfoOption.Default)]
    public class HappySecondsReceiveAllAction : ActionBase
    {
        public HappySecondsReceiveAllAction(BaseSessionContext context) : base(context) { }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
