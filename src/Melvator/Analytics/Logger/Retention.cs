/*
 * Records tutorial steps and the level reached as retention events; Level reads the current level
 * from the user singleton, sends it as both label and value, and also passes it to PartyTrack.
 */
using Melvator.Farm;

namespace Melvator.Analytics.Logger
{
    public class Retention : LoggerBase
    {
        private static string Category = "retention";

        /// <summary>
        /// 튜토리얼 단계
        /// </summary>
        public static void Tutorial(string step)
        {
            LogEvent(Category, "tutorial", step);
            Retention("tutorial", step);
        }

        public static void Level()
        {
            var value = (int)User.Instance.Info.Level;
            LogEvent(Category, "level", value.ToString(), value);
            Retention("level", value.ToString());

            PartyTrack.Level(value.ToString());
        }
    }
}
