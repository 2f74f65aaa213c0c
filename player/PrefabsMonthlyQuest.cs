// The start: the monthly event quest's window, completed as its prefab holds it.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is the monthly quest's; false when it is not.</summary>
        static bool BuildMonthlyQuestPrefab(GameObject prefab)
        {
            if (prefab.name != "EventQuestMonthlyUI") return false;
            // A row of three slots, one a mission, each with its submit and reward buttons; the close button.
            var ui = prefab.GetComponent("EventQuestMonthlyUI");
            foreach (Component slot in Trim(ui, "Slots", 3))
            {
                Wire(((Component)Get(slot, "BtnSubmit")).gameObject, slot, "OnSubmit");
                Wire(((Component)Get(slot, "BtnReward")).gameObject, slot, "OnReward");
            }
            Wire(Child(prefab, "BtnClose"), ui, "Close");
            return true;
        }
    }
}
