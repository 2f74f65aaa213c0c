/*
 * Base for the logger classes: LogEvent sends each event to Facebook with the action name only and
 * to Tapjoy with every field, and Retention forwards to Adbrix only when Common.Iga is true.
 */
using UnityEngine;

namespace Melvator.Analytics
{
    public class LoggerBase
    {
        protected static void LogEvent(string category, string action, string label, long value = 0)
        {
            Common.FacebookLogEvent(action);
            Common.TapjoyLogEvent(category, action, label, value);
        }

        protected static void Retention(string name, string param = "")
        {
            if (Common.Iga == false)
                return;

            IgaworksUnity.IgaworksUnityWrapper.Adbrix.retention(name, param);
        }
    }
}
