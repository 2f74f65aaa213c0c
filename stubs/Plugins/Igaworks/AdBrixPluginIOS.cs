// Stand-in for the IGAWorks iOS AdBrix plug-in: the player stands in for Android, so it does nothing.
namespace IgaworksUnityIOS
{
    public static class AdBrixPluginIOS
    {
        public static void FirstTimeExperience(string name) { }
        public static void FirstTimeExperienceWithParam(string name, string param) { }
        public static void Retention(string name) { }
        public static void RetentionWithParam(string name, string param) { }
        public static void Buy(string name) { }
    }
}
