// The start: the HUD and its windows (FarmUI buttons, level up, confirm and common popups), completed as their prefabs hold them.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildHudPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                default: return false;
            }
        }
    }
}
