// The start: the adventure's place on the farm and its windows, completed as the farm's scene and their prefabs hold them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildAdvPrefab(GameObject prefab)
        {
            var ui = prefab.GetComponent(prefab.name);
            switch (prefab.name)
            {
                // The quest: a slot for each order (its icon, count, filled and helped marks), and the help, fill, complete, worker and close buttons.
                case "AdvMainUI":
                    var slots = Enumerable.Range(0, 4).Select(i => Child(prefab, "Slot" + i)).ToList();
                    AdvList(ui, "ItemIcons", slots.Select(s => (Object)s.AddComponent<UISprite>()));
                    AdvList(ui, "ItemCounts", slots.Select(s => (Object)Child(s, "Count").AddComponent<UILabel>()));
                    AdvList(ui, "CompleteMarks", slots.Select(s => (Object)Child(s, "Complete")));
                    AdvList(ui, "HelpMarks", slots.Select(s => (Object)Child(s, "Help")));
                    foreach (var slot in slots) Wire(slot, ui, "OnSelect", slot);
                    foreach (var button in new[] { "Help", "Fill", "Complete" })
                        Wire(((Component)Get(ui, "Btn" + button)).gameObject, ui, "On" + button);
                    ((GameObject)Get(ui, "ContainerComplete")).SetActive(false);
                    Wire(Child(prefab, "BtnMelvator"), ui, "OnSelectMelvator");
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // The wait for the next airship: the next quest's items, and the button that calls it at once.
                case "AdvWaitUI":
                    AdvList(ui, "NextItems", Enumerable.Range(0, 4).Select(i => (Object)Child(prefab, "NextItem" + i).AddComponent<UISprite>()));
                    Wire((GameObject)Get(ui, "BtnDash"), ui, "OnDash");
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // Calling the airship for cash: yes and no.
                case "AdvDashUI":
                    Wire(Child(prefab, "BtnDash"), ui, "OnDash");
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // The ranking: the rows' template, the player's own row, each with the three top ranks' icons.
                case "AdvRankUI":
                    var template = (GameObject)Get((Component)Get(ui, "List"), "TemplatePrefab");
                    template.SetActive(false);
                    AdvRankSlot(Add(template, "Melvator.UI.Slot.AdvRankSlot"));
                    AdvRankSlot((Component)Get(ui, "MyRankSlot"));
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // The completed quest's reward: its close takes it in.
                case "AdvRewardUI":
                    Wire(Child(prefab, "BtnOk"), ui, "OnClose");
                    break;
                default: return false;
            }
            return true;
        }

        static void AdvRankSlot(Component slot)
        {
            AdvList(slot, "IconRanks", Enumerable.Range(1, 3).Select(i => (Object)Child(slot.gameObject, "IconRank" + i).AddComponent<UISprite>()));
            AdvList(slot, "LabelRanks", Enumerable.Range(1, 3).Select(i => (Object)Child(slot.gameObject, "LabelRank" + i).AddComponent<UILabel>()));
        }

        /// <summary>The farm's adventure place: the dock opens the quest (or asks for the first), the airship its quest, the board the ranking; the airship is away until it comes.</summary>
        static void BuildAdvPlace(Component farm)
        {
            var manager = (Component)Get(farm, "AdvManager");
            SetFacility((GameObject)Get(manager, "AdvDock"), "AdvDock");
            var airship = ((Component)Get(manager, "AdvAirship")).gameObject;
            SetFacility(airship, "AdvAirship");
            airship.SetActive(false);
            SetFacility(Child(manager.gameObject, "AdvRankBoard"), "AdvRankBoard");
            ((GameObject)Get(manager, "Indicator")).SetActive(false);
        }

        /// <summary>Sets a list field, in place of the placeholders it held.</summary>
        static void AdvList(Component target, string field, IEnumerable<Object> items)
        {
            var list = (System.Collections.IList)Get(target, field);
            foreach (Object old in list.Cast<Object>().ToList()) Object.DestroyImmediate(old is Component ? ((Component)old).gameObject : old);
            list.Clear();
            foreach (var item in items) list.Add(item);
        }
    }
}
