// The start: quests, NPC orders, the board, achievements, login rewards, tutorial and story, completed as their prefabs hold them.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildQuestPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                default: return false;
            }
        }
    }
}
