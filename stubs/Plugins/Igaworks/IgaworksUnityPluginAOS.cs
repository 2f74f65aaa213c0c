// Stand-in for the IGAWorks Android plug-in (analytics, AdBrix events and LiveOps popups): the
// AdBrix events are written to standard error, as the analytics server would take them; no popup
// or ad is ever shown.
namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static void InitPlugin() { }

        public static class Common
        {
            public static void startApplication() { }
            public static void startSession() { }
            public static void endSession() { }
            public static void setUserId(string userId) { }
        }

        public static class Adbrix
        {
            public static void firstTimeExperience(string name) { Send("firstTimeExperience", name, null); }
            public static void firstTimeExperience(string name, string param) { Send("firstTimeExperience", name, param); }
            public static void retention(string name) { Send("retention", name, null); }
            public static void retention(string name, string param) { Send("retention", name, param); }
            public static void buy(string name) { Send("buy", name, null); }

            static void Send(string kind, string name, string param)
            {
                System.Console.Error.WriteLine("analytics: adbrix {0} {1} {2}", kind, name, param);
            }
        }

        public static class LiveOps
        {
            public static void initialize() { }
            public static void resume() { }
            public static void enableService(bool enable) { }
            public static void requestPopupResource() { }
            public static void showPopUp(string spaceKey) { }
            public static void setTargetingData(string userGroup, string locale) { }
        }
    }
}
