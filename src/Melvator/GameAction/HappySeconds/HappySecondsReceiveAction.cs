/*
 * Takes one delivered happy-seconds entry by Key and pays one unit of the GiftCoinId currency for
 * it.
 */
namespace Melvator.GameAction.HappySeconds
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 家具に届いたハッピー秒をひとつ受け取り、ギフトコインを1枚もらう。
    /// </summary>
    [ActionInfo(RequestType.HappySeconds_Receive, typeof(ResponseBase), ActionInfoOption.Default)]
    public class HappySecondsReceiveAction : ActionBase
    {
        public const string GiftCoinId = "10500000";

        public HappySecondsReceiveAction(BaseSessionContext context, long key) : base(context)
        {
            this.Key = key;
        }

        public long Key { get; set; }

        public override ResponseBase Execute()
        {
            // 届いたリストを持つのはクライアントのユーザーだけ
            var user = this.Context.User as Farm.User;
            HappySecondsInfo info;
            // If the user is not a Farm.User, has no list, or has no entry for Key, this block is
            // skipped and the coin is still paid.
            if (user != null && user.ReceivedHappySeconds != null && user.ReceivedHappySeconds.TryGetValue(this.Key, out info))
            {
                // A nonzero ReceivedAt marks an entry already taken and returns AlreadyCompleted
                // before any coin is paid; otherwise the current timestamp is written to info
                // before payment.
                if (info.ReceivedAt != 0)
                {
                    return (ResponseBase)ResultType.AlreadyCompleted;
                }
                info.ReceivedAt = Timer.GetTimestamp();
            }

            this.Context.User.EarnCurrency(GiftCoinId, 1, "happyseconds_receive");
            this.Context.User.EventEarnCurrency(this.GameObject, GiftCoinId, 1, true);

            return (ResponseBase)ResultType.OK;
        }
    }
}
