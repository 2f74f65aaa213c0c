/*
 * Sends cash-spending events under the "cash_usage" category, each with the amount as the event
 * value; Lack records a shortage with its label and value 0.
 */
namespace Melvator.Analytics.Logger
{
    public class CashUsage : LoggerBase
    {
        private static string Category = "cash_usage";

        public static void Common(string name, string param, int cash)
        {
            LogEvent(Category, name, param, cash);
        }

        public static void InstantComplete(int cash)
        {
            LogEvent(Category, "instant_complete", string.Empty, cash);
        }

        public static void Lack(string label)
        {
            LogEvent(Category, "lack", label, 0);
        }
    }
}
