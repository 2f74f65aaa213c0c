/*
 * Ends a running melvator action at once by charging cash for the time left. Execute requires
 * ObjectId to exist in both user.Qltons and user.Facility and a QltonsData row for the melvator's
 * DataId and level, prices the remaining time with Calculator.TimeToCashValue, spends that cash
 * and sets FinishAt to now. All checks and the charge come before FinishAt changes, so a failed
 * step leaves the action running.
 */
namespace Melvator.GameAction.ShopMelvator
{
    using CodeStage.AntiCheat.ObscuredTypes;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Log;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;
    using Melvator.Helper;

    [ActionInfo(RequestType.Melvator_ActionInstantComplete, typeof(ResponseBase))]
    public class MelvatorActionInstantCompleteAction : ActionBase
    {
        public MelvatorActionInstantCompleteAction(BaseSessionContext context, string objectId, int clientRemains) : base(context)
        {
            this.ObjectId = objectId;
            this.ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }

        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            MelvatorModel melvator;

            ResponseBase result = new ResponseBase();

            UserSchema user = this.Context.User;
            if (!user.Qltons.TryGetValue(this.ObjectId, out melvator))
            {
                return ResultType.NotExistsMelvator;
            }

            FacilityModel facility;
            if (!user.Facility.TryGetValue(this.ObjectId, out facility))
            {
                return ResultType.NotExistsModel;
            }

            // The row serves as an existence check; a missing DataId and level pair aborts with
            // NotExistsData.
            QltonsData melvatorData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (melvatorData == null)
            {
                return ResultType.NotExistsData;
            }

            long now = Timer.GetTimestamp();

            // Remaining time never goes negative, e.g. FinishAt 1300 and now 1000 give 300, while
            // a FinishAt already passed gives 0.
            int remains = (int)System.Math.Max(0L, (long)melvator.FinishAt - now);

            // 即完了の使用是否チェック
            int gemCount = Calculator.TimeToCashValue(remains);
            // A zero price skips the charge, so an action already due completes for free.
            if (gemCount > 0)
            {
                // A failed payment returns NotEnoughCash before FinishAt is touched.
                if (!CashHelper.GetHelper().SpendCash(this.Context, gemCount, CashHelper.CashSpendType.MELVATOR_INST_ACTION_WAIT_COMPLETE))
                {
                    return ResultType.NotEnoughCash;
                }

                user.EventSpendCurrency(this.GameObject, "10200000", gemCount);
            }

            // Setting FinishAt to the current timestamp makes the remaining time zero for later
            // reads.
            melvator.FinishAt = now;
            result.Result = ResultType.OK;
            return result;
        }
    }
}
