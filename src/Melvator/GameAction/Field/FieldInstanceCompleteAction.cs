/*
 * Finishes the first item in a facility's production queue at once, in exchange for cash. Execute
 * requires a non-empty Producing list and a data row for that item. It turns the seconds left into
 * a cash cost through Calculator.TimeToCashValue, spends the cash through CashHelper and records
 * the spend event. It then moves ProducingAt back so that start plus ProductionTime falls before
 * the current timestamp.
 */
namespace Melvator.GameAction.Field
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

    [ActionInfo(RequestType.Field_InstantComplete,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class FieldInstanceCompleteAction : ActionBase
    {
        public FieldInstanceCompleteAction(BaseSessionContext context,
          string objectId, int clientRemains)
          : base(context)
        {
            ObjectId = objectId;
            ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase res = new ResponseBase();

            UserSchema user = Context.User;
            FacilityModel facility = user.Facility[ObjectId];

            // 생산중이어야 함
            if (facility.Producing == null || facility.Producing.Count <= 0)
            {
                return (ResponseBase)ResultType.Invalid;
            }

            ItemData itemData;
            // Only the first queued id is completed, whatever else the list holds.
            string dataId = facility.Producing[0];
            if (!ConstData.Instance.Item.TryGetValue(dataId, out itemData))
                return (ResponseBase)ResultType.NotExistsData;

            // 남은 시간 체크
            int remainingTime = (int)(facility.ProducingAt +
              itemData.ProductionTime - Timer.GetTimestamp());
            // A production that has already ended is clamped to 0 seconds left, so it can never
            // yield a negative cost.
            if (remainingTime < 0) remainingTime = 0;
            int cash = Calculator.TimeToCashValue(remainingTime);
            // When the remaining time converts to no cash, nothing is spent and no event is
            // recorded, but the production is still completed.
            if (cash > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(this.Context,
                    cash, CashHelper.CashSpendType.FIELD_INST_COMP, itemData.Id))
                    return (ResponseBase)ResultType.NotEnoughCash;

                user.EventSpendCurrency(this.GameObject, "10200000", cash);
            }

            // Example: start 1000, time 300 and now 1100 leave 200 seconds. Subtracting twice the
            // time moves the start to 400, so the production would have ended at 700, before now.
            facility.ProducingAt -= itemData.ProductionTime * 2;
            res.Result = ResultType.OK;

            return res;
        }
    }
}
