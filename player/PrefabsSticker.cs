// The start: the trophy hall and the sticker book, completed as their prefabs hold them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static partial class Scenes
    {
        const int StickersPerPage = 9;

        /// <summary>Completes the prefab when it is one of the trophy hall's; false when it is not.</summary>
        static bool BuildStickerPrefab(GameObject prefab)
        {
            var ui = prefab.GetComponent(prefab.name);
            switch (prefab.name)
            {
                // The trophy hall: a tab for each ranking kind, the ranking's rows, the sticker book button and close.
                case "SeveralRankUI":
                    var tabs = new[] { "BoardQuest", "Help", "GetHappySeconds", "UserShopSell", "AdvScore" }.Select(name =>
                    {
                        var tab = Child(prefab, "Tab" + name);
                        WireWith(tab, ui, "OnClickTab", tab);
                        return tab.AddComponent<UIToggle>();
                    }).ToList();
                    foreach (var old in (List<UIToggle>)Get(ui, "Tabs")) Object.DestroyImmediate(old.gameObject);
                    Set(ui, "Tabs", tabs);
                    EventTemplate((GameObject)Get((Component)Get(ui, "List"), "TemplatePrefab"), "HarvestRankingSlot");
                    Wire(Child(prefab, "BtnStickerBook"), ui, "OnClickStickerBook");
                    Wire(Child(prefab, "BtnClose"), ui, "Close");
                    break;
                // The sticker book: a book whose left and right page templates each hold a panel and nine slots,
                // the new sticker to place with its labels, and the close and back buttons.
                case "StickerBookUI":
                    var book = (Component)Get(ui, "Book");
                    foreach (var side in new[] { "leftPage", "rightPage" })
                    {
                        Object.DestroyImmediate(((Component)Get(book, side)).gameObject);
                        var go = Child(book.gameObject, side);
                        go.AddComponent<UIPanel>();
                        var page = Add(go, "Melvator.UI.Slot.StickerBookPage", false);
                        var slots = (System.Collections.IList)System.Activator.CreateInstance(Field(page, "StickerList").FieldType);
                        for (int i = 0; i < StickersPerPage; i++)
                        {
                            var slot = Add(Child(go, "Slot" + i), "Melvator.UI.Slot.StickerSlot");
                            Object.DestroyImmediate(((Component)Get(slot, "Collider")).gameObject);
                            Set(slot, "Collider", slot.gameObject.AddComponent<BoxCollider>());
                            slots.Add(slot);
                        }
                        Set(page, "StickerList", slots);
                        Set(book, side, page);
                    }
                    var container = (GameObject)Get(ui, "NewStickerContainer");
                    foreach (var field in new[] { "NewStickerName", "NewStickerDate", "NewStickerRank", "DragSticker" })
                        ((Component)Get(ui, field)).transform.SetParent(container.transform, false);
                    foreach (var field in new[] { "NewStickerBg1", "NewStickerBg2" })
                        ((GameObject)Get(ui, field)).transform.SetParent(container.transform, false);
                    Wire((GameObject)Get(ui, "BtnClose"), ui, "Close");
                    Wire((GameObject)Get(ui, "BtnBack"), ui, "Back");
                    break;
                // The trophy building's marker of a new sticker.
                case "TrophyIndicator": Add(prefab, "Melvator.UI.Screen.FacilityIndicator"); break;
                default: return false;
            }
            return true;
        }
    }
}
