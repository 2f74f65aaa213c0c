/*
 * Reports game money and cash gained or spent under the "resource" category, each with an empty
 * label and the amount as the event value, so the four calls differ only in their action name.
 */
namespace Melvator.Analytics.Logger
{
    public class Resource : LoggerBase
    {
        private static string Category = "resource";

        /// <summary>
        /// 게임머니 획득
        /// </summary>
        public static void EarnGameMoney(int gamemoney)
        {
            LogEvent(Category, "earn_gamemoney", string.Empty, gamemoney);
        }

        /// <summary>
        /// 게임머니 사용
        /// </summary>
        public static void SpendGameMoney(int gamemoney)
        {
            LogEvent(Category, "spend_gamemoney", string.Empty, gamemoney);
        }

        /// <summary>
        /// 캐시 획득
        /// </summary>
        public static void EarnCash(int cash)
        {
            LogEvent(Category, "earn_cash", string.Empty, cash);
        }

        /// <summary>
        /// 캐시 사용
        /// </summary>
        public static void SpendCash(int cash)
        {
            LogEvent(Category, "spend_cash", string.Empty, cash);
        }
    }
}
