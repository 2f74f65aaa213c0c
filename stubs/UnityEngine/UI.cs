// Part of the stand-in for the Unity engine: the namespace of Unity's own UI, which the project
// imports but does not use (its screens are NGUI's).
namespace UnityEngine.UI
{
    internal static class Unused { }
}
