// Stand-in for the IGAWorks Android plug-in (analytics, AdBrix events and LiveOps popups): nothing
// is sent anywhere and no popup or ad is ever shown.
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
            public static void firstTimeExperience(string name) { }
            public static void firstTimeExperience(string name, string param) { }
            public static void retention(string name) { }
            public static void retention(string name, string param) { }
            public static void buy(string name) { }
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
