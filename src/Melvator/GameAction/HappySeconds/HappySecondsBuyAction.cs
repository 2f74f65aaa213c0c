/*
 * Buys one extra happy-seconds visit with cash, within a daily limit read from settings. The price
 * comes from HappySecondsHelper based on how many were already bought today. Cash is spent before
 * any counter moves, and a successful purchase raises the buy, add and remain counters together by
 * one.
 */
namespace Melvator.GameAction.HappySeconds
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Helper;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// キャッシュで今日のハッピー秒の訪問回数を1回増やす。1日に買える回数には上限がある。
    /// </summary>
    [ActionInfo(RequestType.HappySeconds_Buy, typeof(ResponseBase), ActionInfoOption.Default)]
    public class HappySecondsBuyAction : ActionBase
    {
        public HappySecondsBuyAction(BaseSessionContext context) : base(context) { }

        public override ResponseBase Execute()
        {
            var user = this.Context.User;
            // Without a configured value the limit is 5. With 4 bought, the call goes ahead and
            // leaves the count at 5, after which ExceedCountLimit is returned.
            int limitCount = SettingData.GetSettingValueAsInteger("HappySecondsCashBuyCount", 5);
            if (user.HappySecondsBuyCountOnToday >= limitCount)
            {
                return (ResponseBase)ResultType.ExceedCountLimit;
            }

            int cash = HappySecondsHelper.CountBuyCashPrice(user.HappySecondsBuyCountOnToday);
            if (!CashHelper.GetHelper().SpendCash(this.Context, cash, CashHelper.CashSpendType.HAPPYSECONDS_BUY))
            {
                return (ResponseBase)ResultType.NotEnoughCash;
            }
            user.EventSpendCurrency(this.GameObject, "10200000", cash);

            user.HappySecondsBuyCountOnToday++;
            user.HappySecondsAddCountOnToday++;
            user.HappySecondsRemainCountOnToday++;

            return (ResponseBase)ResultType.OK;
        }
    }
}
