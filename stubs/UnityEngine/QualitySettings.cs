// Part of the stand-in for the Unity engine: quality settings, kept but not used, as nothing is drawn.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
