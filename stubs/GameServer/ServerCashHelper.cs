// Stand-in for the game server: its cash helper. The game's actions spend and earn cash through
// CashHelper; the client's CashHelperClient works on its own User, this one on the user of the
// action's context, with the same rule: free cash goes first, earnings go to free cash.
using Melvator.Context;
using Melvator.Schema;
using Melvator.Util;

namespace GameServer
{
    public class ServerCashHelper : CashHelper
    {
        public override bool CheckCash(UserSchema user, int amount)
        {
            return user.Info.Cash >= amount;
        }

        public override bool SpendCash(BaseSessionContext appContext, int amount, CashSpendType spendType)
        {
            return SpendCash(appContext, amount, spendType, string.Empty);
        }

        public override bool SpendCash(BaseSessionContext appContext, int amount, CashSpendType spendType, string logInfo)
        {
            var user = appContext.User;
            if (amount == 0)
                return true;
            if (!CheckCash(user, amount))
                return false;
            if (user.Info.FreeCash < amount)
            {
                user.Info.PaidCash -= amount - user.Info.FreeCash;
                user.Info.FreeCash = 0;
            }
            else
            {
                user.Info.FreeCash -= amount;
            }
            return true;
        }

        public override bool EarnCash(BaseSessionContext appContext, int amount, FreeCashEarnType earnFreeCashType, string productIdExtension = null)
        {
            appContext.User.Info.FreeCash += amount;
            return true;
        }
    }
}
