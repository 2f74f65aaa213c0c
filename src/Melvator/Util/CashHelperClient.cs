/*
 * Spends and earns the user's premium currency locally on the client singleton User. Free cash is
 * always used before paid cash, and earnings always go to free cash.
 */
using Melvator.Context;
using Melvator.Schema;
using SolJSON.Convert;
using Melvator.Util;
using Melvator.Farm;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Melvator.Util
{
    public class CashHelperClient : CashHelper
    {
        public override bool CheckCash(UserSchema user, int amount)
        {
            return user.Info.Cash >= amount;
        }

        public override bool SpendCash(BaseSessionContext appContext, int amount, CashSpendType spendType)
        {
            return SpendCash(appContext, amount, spendType, string.Empty);
        }

        public override bool SpendCash(BaseSessionContext appContext, int amount, CashSpendType spendType, string dataId)
        {
            // A zero amount succeeds at once, without checking the balance.
            if (amount == 0)
            {
                return true;
            }

            User user = User.Instance;

            if (!CheckCash(user, amount))
            {
                return false;
            }

            // Free cash is used up first and paid cash covers the rest. With FreeCash 30, PaidCash
            // 100 and amount 50, the result is FreeCash 0 and PaidCash 80.
            if (user.Info.FreeCash < amount)
            {
                user.Info.PaidCash -= (amount - user.Info.FreeCash);
                user.Info.FreeCash = 0;
            }
            else
            {
                user.Info.FreeCash -= amount;
            }

            return true;
        }

        /// <summary>
        /// Every earning, whatever its type, is added only to FreeCash.
        /// </summary>
        public override bool EarnCash(BaseSessionContext appContext, int amount, FreeCashEarnType earnFreeCashType, string productIdExtension)
        {
            User.Instance.Info.FreeCash += amount;
            return true;
        }
    }
}
