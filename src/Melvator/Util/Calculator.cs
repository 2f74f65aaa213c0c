using System;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Util {
    /// <summary>
    /// Prices in cash and bonuses that the client and the server work out the same way.
    /// </summary>
    public static class Calculator {
        /// <summary>
        /// Seconds of waiting that one cash buys; every started span costs one.
        /// </summary>
        const float SecondsPerCash = 300f;
        /// <summary>
        /// Game money that one cash buys; every started amount costs one.
        /// </summary>
        const float GameMoneyPerCash = 10f;

        /// <summary>
        /// Cash to finish the remaining time at once, scaled by factor when applyFactor is set.
        /// Nothing left costs nothing.
        /// </summary>
        public static int TimeToCashValue(int remainSeconds, bool applyFactor = false, float factor = 1f) {
            if (remainSeconds <= 0) {
                return 0;
            }

            float cash = remainSeconds / SecondsPerCash;
            if (applyFactor) {
                cash *= factor;
            }
            return Math.Max(1, (int)Math.Ceiling(cash));
        }

        /// <summary>
        /// Cash to buy the given game money.
        /// </summary>
        public static int GameMoneyToCashValue(int gameMoney) {
            if (gameMoney <= 0) {
                return 0;
            }
            return (int)Math.Ceiling(gameMoney / GameMoneyPerCash);
        }

        /// <summary>
        /// Extra experience from the facility's exp upgrade, a percent of exp rounded up.
        /// </summary>
        public static int GetBonusExp(int exp, FacilityUpgradeInfo upgradeInfo) {
            if (upgradeInfo == null) {
                return 0;
            }
            int percent = upgradeInfo.GetUpgradeEffect(FacilityUpgradeType.IncreaseExpReward);
            return (int)Math.Ceiling(exp * 0.01f * percent);
        }
    }
}
