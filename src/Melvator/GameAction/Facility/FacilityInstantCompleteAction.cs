/*
 * Completes a facility's construction at once, paid in cash. Execute looks up the facility by
 * ObjectId and rejects it if its Level is already above zero. It works out the seconds left on the
 * build timer and turns them into a cash price through Calculator.TimeToCashValue. It activates
 * the facility and grants its build experience only after SpendCash succeeds, so a failed spend
 * changes nothing. ExecuteLocal runs the same path.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility
{
    /// <summary>
    /// 시설물 즉시 완성
    /// </summary>
    [ActionInfo(RequestType.Facility_InstantComplete, typeof (ResponseBase))]
    public class FacilityInstantCompleteAction : ActionBase
    {
        public FacilityInstantCompleteAction(BaseSessionContext context, string objectId, string dataId, int clientRemains)
            : base(context)
        {
            ObjectId = objectId;
            DataId = dataId;
            ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();

            UserSchema user = Context.User;
            Model.FacilityModel facility = user.Facility[ObjectId];

            if (facility.Level > 0)
            {
                return Types.ResultType.Invalid;
            }

            // Remaining time is CreateAt plus the facility's BuildTime minus the current
            // timestamp, clamped at zero. For example, created at 1000 with BuildTime 600 gives
            // 300 at time 1300, and gives 0 rather than -100 at time 1700.
            int remains = (int)System.Math.Max(0L, facility.CreateAt + ConstData.Instance.Facility[facility.DataId].BuildTime - Timer.GetTimestamp());
            int cashValue = Calculator.TimeToCashValue(remains);

            if (!CashHelper.GetHelper().SpendCash(Context, cashValue, CashHelper.CashSpendType.FACILITY_INST_COMP, facility.DataId))
            {
                return ResultType.NotEnoughCash;
            }

            user.EventSpendCurrency(GameObject, "10200000", cashValue);

            facility.Activate();

            // 시설물 즉시 완성 경험치 제공
            int increaseExp = user.GetFacilityExp(facility.DataId);
            int realEarnedExp = user.EarnExp(increaseExp, Context, response, false);

            user.EventEarnExp(GameObject, increaseExp, realEarnedExp);

            response.Result = ResultType.OK;
            return response;
        }

        public override ResponseBase ExecuteLocal()
        {
            return Execute();
        }
    }
}
