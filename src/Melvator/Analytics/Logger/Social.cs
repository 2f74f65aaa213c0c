/*
 * Logs a sent gift with the receiver uid as the label; dataId is not logged.
 */
namespace Melvator.Analytics.Logger
{
    public class Social : LoggerBase
    {
        private static string Category = "social";

        public static void GiftSend(string uid, string dataId)
        {
            LogEvent(Category, "gift_send", uid);
        }
    }
}
