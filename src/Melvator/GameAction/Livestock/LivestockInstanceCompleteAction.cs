/*
 * Finishes a running production at once, for cash. The remaining seconds are computed from
 * ProducingAt plus the item's ProductionTime minus now, clamped at 0, and turned into a price by
 * Calculator.TimeToCashValue. The price is charged through CashHelper only when it is positive.
 * Completion only moves ProducingAt back and leaves Producing in place, so the product is still
 * collected afterwards by the gather action.
 */
namespace Melvator.GameAction.Livestock
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 남은 생산 시간을 캐쉬로 사서 바로 끝낸다. 가축과 과일나무가 함께 쓴다.
    /// </summary>
    [ActionInfo(RequestType.Livestock_InstantComplete, typeof(ResponseBase), ActionInfoOption.Default)]
    public class LivestockInstanceCompleteAction : ActionBase
    {
        public LivestockInstanceCompleteAction(BaseSessionContext context, string objectId, int clientRemains)
            : base(context)
        {
            ObjectId = objectId;
            ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;

            FacilityModel facility;
            if (!user.Facility.TryGetValue(ObjectId, out facility))
                return (ResponseBase)ResultType.NotExistsModel;

            if (facility.Producing == null || facility.Producing.Count <= 0)
                return (ResponseBase)ResultType.Invalid;

            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(facility.Producing[0], out itemData))
                return (ResponseBase)ResultType.NotExistsData;

            // Example: ProducingAt 1000, ProductionTime 300 and now 1100 leave 200 seconds; at now
            // 1400 the result of -100 is clamped to 0.
            int remainingTime = (int)(facility.ProducingAt + itemData.ProductionTime - Timer.GetTimestamp());
            if (remainingTime < 0) remainingTime = 0;
            int cash = Calculator.TimeToCashValue(remainingTime);
            // A zero price skips both the payment and its event, but the production is still
            // completed.
            if (cash > 0)
            {
                // A failed spend returns before ProducingAt changes, so nothing is completed.
                if (!CashHelper.GetHelper().SpendCash(this.Context, cash, CashHelper.CashSpendType.LIVESTOCK_INST_COMP, itemData.Id))
                    return (ResponseBase)ResultType.NotEnoughCash;

                user.EventSpendCurrency(this.GameObject, "10200000", cash);
            }

            // Moving the start back by two production times puts readiness a full production time
            // in the past. For example, 1000 with 300 becomes 400, ready at 700, so the gather's
            // time check passes.
            facility.ProducingAt -= itemData.ProductionTime * 2;

            ResponseBase res = new ResponseBase();
            res.Result = ResultType.OK;
            return res;
        }
    }
}
