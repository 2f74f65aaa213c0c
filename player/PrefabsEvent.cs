// The start: the events' windows, completed as their prefabs hold them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildEventPrefab(GameObject prefab)
        {
            var ui = prefab.GetComponent(prefab.name);
            switch (prefab.name)
            {
                // The harvest festival: four tabs (each with its label), the ranking's group and world tabs, the reward lists' rows (a rank row's widget grows with its rewards), and the buttons to submit, story, gacha and shop.
                case "HarvestInfoUI":
                    EventTabs(prefab, ui, "Tabs", "OnToggleTab", "Information", "Reward", "Ranking", "LastResult");
                    // The tabs are one group whose information tab starts on, as its panel: the others start hidden.
                    foreach (var tab in (List<GameObject>)Get(ui, "Tabs")) tab.GetComponent<UIToggle>().group = 1;
                    Set(Child(prefab, "Information").GetComponent<UIToggle>(), "mIsActive", true);
                    foreach (var panel in new[] { "RewardUI", "RankingUI", "LastResultUI" }) ((Component)Get(ui, panel)).gameObject.SetActive(false);
                    foreach (var old in (List<GameObject>)Get(ui, "LabelTabs")) Object.DestroyImmediate(old);
                    Set(ui, "LabelTabs", new[] { "Information", "Reward", "Ranking", "LastResult" }.Select(t => Child(prefab, "Label" + t)).ToList());
                    Wire((GameObject)Get(ui, "BtnSubmit"), ui, "OnShowSubmit");
                    foreach (var button in new[] { "Close", "ShowStory", "ShowGacha", "ShowShop" })
                        Wire(Child(prefab, "Btn" + button.Replace("Show", "")), ui, button == "Close" ? "Close" : "On" + button);
                    var ranking = (Component)Get(ui, "RankingUI");
                    EventTabs(ranking.gameObject, ranking, null, "OnToggleTab", "TabGroup", "TabWorld");
                    EventTemplate((GameObject)Get((Component)Get(ranking, "ListUser"), "TemplatePrefab"), "HarvestRankingSlot");
                    var reward = (Component)Get(ui, "RewardUI");
                    EventTabs(reward.gameObject, reward, null, "OnToggleTab", "TabEP", "TabGroup", "TabWorld");
                    EventTemplate((GameObject)Get(reward, "SlotEP"), "HarvestEPRewardSlot");
                    EventTemplate((GameObject)Get(reward, "SlotRank"), "HarvestRankRewardSlot").gameObject.AddComponent<UIWidget>();
                    break;
                // The teaser before the festival opens.
                case "HarvestTeaserUI":
                    Wire(Child(prefab, "BtnClose"), ui, "Close");
                    break;
                // Handing in: a slot for each item of the open facility's tab, the chosen items' row, the tabs, and the submit button.
                case "HarvestSubmitUI":
                    EventTabs(prefab, ui, null, "OnToggleTab", "Facility1", "Facility2", "Facility3");
                    var grid = ((Component)Get(ui, "Grid")).gameObject;
                    var slots = new List<Component>();
                    for (int i = 0; i < 8; i++)
                    {
                        var slot = EventTemplate(Child(grid, "Item" + i), "HarvestSubmitItemSlot");
                        Wire(slot.gameObject, slot, "OnSelect");
                        slots.Add(slot);
                    }
                    EventList(ui, "ItemSlot", slots);
                    var selected = EventTemplate((GameObject)Get(ui, "ItemSlotSelected"), "HarvestSubmitItemSlot");
                    Wire(selected.gameObject, selected, "OnClickByItem");
                    EventList(ui, "ItemSlotSelectedList", new List<Component>());
                    Wire((GameObject)Get(ui, "BtnSubmit"), ui, "OnSubmit");
                    Wire(Child(prefab, "BtnEPDetail"), ui, "OnShowEPDetail");
                    Wire(Child(prefab, "BtnClose"), ui, "Close");
                    break;
                // How many of an item to hand in.
                case "HarvestSubmitSelectUI":
                case "EventQuestSubmitSelectUI":
                    foreach (var button in new[] { "Plus", "Minus", "Max", "Ok", "Close" })
                        Wire(Child(prefab, "Btn" + button), ui, "On" + button);
                    break;
                // The points a submission earned and the rewards it passed.
                case "HarvestSubmitResultUI":
                    EventTemplate((GameObject)Get(ui, "RewardSlot"), "HarvestSubmitItemSlot");
                    Wire((GameObject)Get(ui, "BtnOk"), ui, "OnOk");
                    break;
                // The cooperative event: four tabs named as CoworkInfoTab, the reward tabs and rows, and the ranking's rows.
                case "CoworkInfoUI":
                    EventTabs(prefab, ui, null, "OnToggleTab", "Information", "Reward", "Ranking", "LastResult");
                    Wire(Child(prefab, "BtnClose"), ui, "Close");
                    var coworkReward = (Component)Get(ui, "RewardUI");
                    EventTabs(coworkReward.gameObject, coworkReward, null, "OnToggleTab", "TabPersonal", "TabGlobal");
                    EventTemplate((GameObject)Get(coworkReward, "SlotPersonal"), "HarvestEPRewardSlot");
                    EventTemplate((GameObject)Get(coworkReward, "SlotGlobal"), "CoworkGlobalRewardSlot").gameObject.AddComponent<UIWidget>();
                    EventTemplate((GameObject)Get((Component)Get((Component)Get(ui, "RankingUI"), "ListUser"), "TemplatePrefab"), "HarvestRankingSlot");
                    break;
                // The new year event: an icon and a count for each character, and the button that trades them for the reward.
                case "EventNewYearUI":
                    int characters = 12;
                    EventList(ui, "Icon", Enumerable.Range(0, characters).Select(i => (Component)Child(prefab, "Icon" + i).AddComponent<UISprite>()).ToList());
                    EventList(ui, "LabelOwnCount", Enumerable.Range(0, characters).Select(i => (Component)Child(prefab, "LabelOwnCount" + i).AddComponent<UILabel>()).ToList());
                    Wire(Child(prefab, "BtnReward"), ui, "OnReward");
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // The newbie event: each mission's row with its submit and complete buttons, three rewards, and the reward button.
                case "EventNewbieUI":
                    var mission = EventTemplate((GameObject)Get(ui, "MissionSlotTemplate"), "EventNewbieSlot");
                    ((Component)Get(mission, "BtnSubmit")).gameObject.AddComponent<UISprite>();
                    Wire(((Component)Get(mission, "BtnSubmit")).gameObject, ui, "Submit");
                    Wire(((Component)Get(mission, "BtnComplete")).gameObject, ui, "OnComplete");
                    EventList(ui, "RewardIcons", Enumerable.Range(0, 3).Select(i => (Component)Child(prefab, "RewardIcon" + i).AddComponent<UISprite>()).ToList());
                    EventList(ui, "RewardLabels", Enumerable.Range(0, 3).Select(i => (Component)Child(prefab, "RewardLabel" + i).AddComponent<UILabel>()).ToList());
                    // The balloon types out its text on a label of its own.
                    var balloon = ((Component)Get(ui, "LabelBalloon")).gameObject;
                    Object.DestroyImmediate((Component)Get(ui, "LabelBalloon"));
                    balloon.AddComponent<UILabel>();
                    Set(ui, "LabelBalloon", Add(balloon, "Melvator.UnityUtils.ProgressLabel", false));
                    Wire(((Component)Get(ui, "BtnReward")).gameObject, ui, "GetReward");
                    Wire((GameObject)Get(ui, "BtnStory"), ui, "ShowStory");
                    Wire(Child(prefab, "BtnClose"), ui, "Close");
                    break;
                // The friend invite event: its count and the invite button.
                case "EventFriendInviteUI":
                    Wire(Child(prefab, "BtnApply"), ui, "OnApply");
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // The rewards received (an event's reward, a submission's): a row with an icon and a count for each.
                case "RewardReceiveUI":
                    var row = (GameObject)Get(ui, "RewardTemplate");
                    row.SetActive(false);
                    Child(row, "Icon").AddComponent<UISprite>();
                    Child(row, "Count").AddComponent<UILabel>();
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                // The white day box that flies from a touched decoration to the home button: its icon.
                case "WhiteDayDropItem":
                    Add(prefab, "Melvator.UI.Screen.EventWhiteDayDropItem");
                    break;
                // Happy seconds: the button that receives them all, and each decoration's indicator, which fades with the farm screen.
                case "HappySecondsReceiveAllButton":
                    Wire(prefab, ui, "ReceiveAll");
                    break;
                case "HappySecondsIndicator":
                    prefab.AddComponent<TweenAlpha>();
                    break;
                case "PopupTeaserUI":
                    Wire(Child(prefab, "BtnClose"), ui, "Close");
                    break;
                // The pamphlet: a book whose left and right page templates each hold a panel and two ads; close, refresh, and the page turns.
                case "PamphletUI":
                    var book = (Component)Get(ui, "book");
                    foreach (var side in new[] { "leftPage", "rightPage" })
                    {
                        var page = ((Component)Get(book, side)).gameObject;
                        page.AddComponent<UIPanel>();
                        for (int i = 0; i < 2; i++)
                        {
                            var ad = Add(Child(page, "Slot" + i), "Melvator.UI.Slot.PamphletSlot");
                            Wire(ad.gameObject, ad, "OnClick");
                        }
                    }
                    Wire(((Component)Get(ui, "CloseBtn")).gameObject, ui, "Close");
                    Wire((GameObject)Get(ui, "PrevBtn"), ui, "GoPrevPage");
                    Wire((GameObject)Get(ui, "NextBtn"), ui, "GoNextPage");
                    Wire(Child(prefab, "BtnRefresh"), ui, "OnRefreshClick");
                    break;
                // The paid refresh's question.
                case "PamphletRefreshUI":
                    Wire(Child(prefab, "BtnOk"), ui, "OnOk");
                    Wire(Child(prefab, "BtnClose"), ui, "OnClose");
                    break;
                default: return false;
            }
            return true;
        }

        /// <summary>A toggle for each tab under the parent, each calling the handler with itself; the list field (when named) holds them.</summary>
        static void EventTabs(GameObject parent, Component target, string field, string method, params string[] names)
        {
            var tabs = names.Select(name =>
            {
                var tab = Child(parent, name);
                tab.AddComponent<UIToggle>().onChange.Add(new EventDelegate((MonoBehaviour)target, method, tab));
                return tab;
            }).ToList();
            if (field == null) return;
            foreach (var old in ((IEnumerable<GameObject>)Get(target, field)).ToList()) Object.DestroyImmediate(old);
            Set(target, field, tabs);
        }

        /// <summary>A row's template: inactive, carrying its slot script with its references filled.</summary>
        static Component EventTemplate(GameObject template, string slot)
        {
            template.SetActive(false);
            return template.GetComponent(slot) ?? Add(template, "Melvator.UI.Slot." + slot);
        }

        /// <summary>Sets a list field of slots, in place of the placeholders it held.</summary>
        static void EventList(Component target, string field, List<Component> items)
        {
            var list = (System.Collections.IList)Get(target, field);
            foreach (Component old in list.Cast<Component>().ToList()) Object.DestroyImmediate(old.gameObject);
            list.Clear();
            foreach (var item in items) list.Add(item);
        }
    }
}
