// Stand-in for the IGAWorks iOS core plug-in: the player stands in for Android, so it does nothing.
namespace IgaworksUnityIOS
{
    public static class IgaworksCorePluginIOS
    {
        public static void IgaworksCoreWithAppKey(string appKey, string hashKey, bool isUseIgaworksRewardServer) { }
        public static void SetUserId(string userId) { }
    }
}
