/*
 * Logs a named action under the "action" category and also reports it as a retention event.
 */
namespace Melvator.Analytics.Logger
{
    public class Action : LoggerBase
    {
        private static string Category = "action";

        public static void Common(string name, string param = "")
        {
            LogEvent(Category, name, param);
            Retention(name, param);
        }
    }
}
