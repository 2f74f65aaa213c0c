// The start: friends, visits, gift box, post, gifts and profile, completed as their prefabs hold them.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildFriendPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                default: return false;
            }
        }
    }
}
