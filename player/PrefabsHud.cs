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
                // The dialogs scale and fade out as they close; their buttons are wired by the code itself.
                case "CommonUI":
                case "ConfirmUI":
                case "ConfirmUI2":
                case "ConfirmGeneralUI":
                    BuildPopup(prefab);
                    break;
                // The level-up window: a slot to copy for each reward, and its button that closes it and hands out the rewards.
                case "LevelUpUI":
                    BuildPopup(prefab);
                    var levelUp = prefab.GetComponent("LevelUpUI");
                    var slot = (GameObject)Get(levelUp, "slotPrefab");
                    Add(slot, "Melvator.UI.Slot.LevelUpSlot");
                    slot.AddComponent<TweenScale>();
                    slot.SetActive(false);
                    Wire(((Component)Get(levelUp, "labelBtn")).gameObject, levelUp, "Close");
                    break;
                // The last-item warning: its high-level text shows, the low-level one waits hidden; OK runs the caller's callback and closes it.
                case "ResourcesWarningUI":
                    BuildPopup(prefab);
                    var warning = prefab.GetComponent("ResourcesWarningUI");
                    ((GameObject)Get(warning, "LowlevelWidget")).SetActive(false);
                    Wire(((Component)Get(warning, "Btnok")).gameObject, warning, "Close");
                    break;
                // The tip over the farm's guide: its fade out, when tapped, ends by closing it.
                case "TipDialogIndicator":
                    var tip = prefab.GetComponent("TipDialogIndicator");
                    var fade = (UITweener)Get(tip, "TweenClose");
                    fade.enabled = false;
                    fade.onFinished.Add(Call(tip, "Close"));
                    break;
                default: return false;
            }
            return true;
        }

        /// <summary>A window's panel and its open and close tweens.</summary>
        static void BuildPopup(GameObject prefab)
        {
            prefab.AddComponent<UIPanel>();
            prefab.AddComponent<TweenScale>();
        }

        // The farm screen's buttons, each wired to its handler as the farm screen's prefab holds them.
        static void BuildHud(Component farmUI)
        {
            // The menu toggle opens its sub-menu, whose buttons open the settings, friends, board, gift box, cheat views and screenshot.
            var menu = (UIToggle)Get(farmUI, "menu");
            var subMenu = Child(menu.gameObject, "SubMenu");
            menu.onChange.Add(Call(farmUI, "OnToggleMenu"));
            // The sub-menu shows only while the toggle is on.
            menu.gameObject.AddComponent<UIToggledObjects>().activate.Add(subMenu);
            subMenu.SetActive(false);
            foreach (var button in new[] { "Settings", "Memo", "Friends", "Board", "Gift", "Cheat", "CheatDeco" })
                Wire(Child(subMenu, "Btn" + button), farmUI, "OnMenu" + button);
            Wire(Child(subMenu, "BtnGrid"), farmUI, "OnToggleFarmGrid");
            Wire(Child(subMenu, "BtnScreenShot"), farmUI, "OnToggleScreenShot");
            // The badges sit on their buttons.
            foreach (var badge in new[] { "Collection", "Friend", "Board", "Gift" })
            {
                var go = (GameObject)Get(farmUI, "new" + badge);
                go.transform.SetParent(Child(subMenu, "Btn" + (badge == "Friend" ? "Friends" : badge == "Collection" ? "Memo" : badge)).transform, false);
                go.AddComponent<UISprite>();
            }
            ((GameObject)Get(farmUI, "newMenu")).AddComponent<UISprite>();
            Child(farmUI.gameObject, "BtnCBTPoll").SetActive(false);
            Wire(Child(farmUI.gameObject, "BtnCBTPoll"), farmUI, "OpenCBTPoll");
            Wire(Child(farmUI.gameObject, "BtnMessage"), farmUI, "OnClickMessage");

            foreach (var pair in new[] {
                new[] { "WorldBtn", "OnClickWorld" }, new[] { "BtnCashShopEvent", "OnCashShopEventBtn" }, new[] { "cashDiscountIcon", "OnCashDiscountBtn" },
                new[] { "LoginRewardUIBtn", "OpenLoginRewardUI" }, new[] { "EventModule", "OnClickEvent" }, new[] { "EventCowork", "OnClickEventCowork" },
                new[] { "EventNewYearModule", "OnClickEventNewYear" }, new[] { "EventFriendInviteModule", "OnClickEventFriendInvite" },
                new[] { "EventArborDay", "OnClickEventArborDay" }, new[] { "EventWeekly", "OpenEventQuestWeekly" }, new[] { "EventNewbie", "OpenNewbieQuest" },
                new[] { "BtnEditModeOff", "OnToggleEditMode" }, new[] { "BtnDecoStoreAll", "OnDecoStoreAll" }, new[] { "BtnIOSTemp", "OnIOSTemp" } })
                Wire((GameObject)Get(farmUI, pair[0]), farmUI, pair[1]);
            // The cash discount's button waits hidden until a discount's product is known.
            ((GameObject)Get(farmUI, "cashDiscountIcon")).SetActive(false);
            Wire(((Component)Get(farmUI, "HomeButton")).gameObject, farmUI, "OnClickHome");
            // The edit mode's buttons show only while it is on.
            foreach (var name in new[] { "EditModeIndicator", "BtnEditModeOff", "BtnDecoStoreAll", "BtnLandScapeMode", "BtnLandScapeModeUp", "BtnFloorMode", "BtnFloorModeUp" })
                ((GameObject)Get(farmUI, name)).SetActive(false);
            ((Component)Get(farmUI, "EditSubModeUI")).gameObject.SetActive(false);
            // The edit mode buttons hand themselves to the handler: found on the farm screen when clicked, since the screen is a copy of this prefab.
            foreach (var mode in new[] { "BtnLandScapeMode", "BtnFloorMode" })
            {
                var name = mode;
                ((GameObject)Get(farmUI, mode)).AddComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    var screen = (Component)farmUI.GetType().GetProperty("Instance").GetValue(null, null);
                    Call(screen, "SelectEditModeState", Get(screen, name)).Execute();
                }));
            }

            // While visiting: follow, the friend's board, a gift and the way home.
            var friend = (GameObject)Get(farmUI, "friendContainer");
            ((Component)Get(farmUI, "HomeButton")).transform.SetParent(friend.transform, false);
            Wire(Child(friend, "BtnFollow"), farmUI, "OnFriendToggleFollow");
            Wire(Child(friend, "BtnBoard"), farmUI, "OnFriendWorld");
            Wire(Child(friend, "BtnGift"), farmUI, "OnFriendGift");

            // The user's state: buying coins and gems, the worker points and the profile.
            var userState = (Component)Get(farmUI, "userState");
            Wire(Child((GameObject)Get(userState, "GoldContainer"), "BtnAdd"), userState, "OnBuyGameMoney");
            Wire((GameObject)Get(userState, "CashAddBtn"), userState, "OnBuyCash");
            Wire((GameObject)Get(userState, "MelvatorPointObj"), userState, "OnMelvatorPoint");
            Wire(Child(userState.gameObject, "BtnProfile"), userState, "OnProfile");

            // The home container's shop and edit buttons, and the bottom bar's shop, deco and green point buttons.
            var bottom = (Component)Get(farmUI, "bottom");
            bottom.gameObject.AddComponent<TweenTransform>();
            var home = (Component)Get(farmUI, "homeContainer");
            Wire((GameObject)Get(home, "BtnShop"), bottom, "OnClickShop");
            Wire((GameObject)Get(home, "BtnDeco"), bottom, "OnClickDeco");
            Wire((GameObject)Get(home, "BtnEdit"), farmUI, "OnToggleEditMode");
            Wire((GameObject)Get(bottom, "btnShop"), bottom, "OnClickShop");
            Wire((GameObject)Get(bottom, "btnDeco"), bottom, "OnClickDeco");
            Wire((GameObject)Get(bottom, "DPContainer"), bottom, "ShowDPInfo");
            // The shop's and the decorations' lists: each row is a shop slot.
            foreach (var tab in new[] { "shop", "deco" })
                foreach (var list in new[] { "list", "ListSubType", "ListBig" })
                {
                    var template = (GameObject)Get((Component)Get((Component)Get(bottom, tab), list), "TemplatePrefab");
                    if (template.GetComponent("FarmShopSlot") == null) Add(template, "Melvator.UI.Slot.FarmShopSlot");
                }
        }
    }
}
