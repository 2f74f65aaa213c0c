// Stand-in for the IGAWorks iOS LiveOps plug-in: the player stands in for Android, so it does nothing.
namespace IgaworksUnityIOS
{
    public static class LiveOpsPluginIOS
    {
        public static void LiveOpsInitPush() { }
        public static void LiveOpsSetRemotePushEnable(bool enable) { }
        public static void LiveOpsPopupGetPopups() { }
        public static void LiveOpsPopupShowPopups(string spaceKey) { }
        public static void LiveOpsSetTargetingStringData(string locale, string userGroup) { }
    }
}
