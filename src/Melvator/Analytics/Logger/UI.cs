/*
 * Open has an empty body, so calling it logs nothing.
 */
namespace Melvator.Analytics.Logger
{
    public class UI : LoggerBase
    {
        public static void Open(string name)
        {
        }
    }
}
