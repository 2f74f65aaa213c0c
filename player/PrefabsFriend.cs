// The start: friends, visits, gift box, post, gifts and profile, completed as their prefabs hold them.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The friends window's tabs and their lists, in FriendsUITab's order.</summary>
        static readonly string[] FriendTabs = { "Follow", "Follower", "Help", "VisitedUser", "Recommend", "SocialInvite", "Search" };

        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildFriendPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                case "FriendsUI": BuildFriendsUI(prefab); break;
                // The profile: a tap on the name or the comment opens the keyboard, whose text is submitted; the picture button picks one from the gallery; the stickers, the cash held and the login rewards' windows.
                case "ProfileUI":
                    prefab.AddComponent<UIPanel>();
                    prefab.AddComponent<TweenScale>();
                    var profile = prefab.GetComponent("ProfileUI");
                    Wire(((Component)Get(profile, "inputName")).gameObject, profile, "OnClickName");
                    Wire(((Component)Get(profile, "inputComment")).gameObject, profile, "OnClickComment");
                    Wire((GameObject)Get(profile, "BtnPicture"), profile, "OnPicture");
                    Wire(Child(prefab, "BtnClose"), profile, "OnClose");
                    Wire(Child(prefab, "BtnSticker"), profile, "OnStickerInfo");
                    Wire(Child(prefab, "BtnCashInfo"), profile, "OnCashInfo");
                    Wire(Child(prefab, "BtnLoginMonthlyReward"), profile, "OnLoginMonthlyRewardInfo");
                    Wire(Child(prefab, "BtnLoginWeeklyReward"), profile, "OnLoginWeeklyRewardInfo");
                    ((GameObject)Get(profile, "ProfileObject")).AddComponent<UISprite>();
                    break;
                // Another player's card: a visit to its farm, its sticker book and the close button.
                case "PlayerInfoUI":
                    var card = prefab.GetComponent("PlayerInfoUI");
                    Wire((GameObject)Get(card, "BtnVisit"), card, "OnVisit");
                    Wire(Child(prefab, "BtnStickerBook"), card, "OnStickerBook");
                    Wire(Child(prefab, "BtnClose"), card, "OnClose");
                    break;
                // Sending a gift from a visited farm: a tab for the decos and each storage, a list of what can be given, the count's
                // buttons, which step it while held, the message and the send button.
                case "GiftSendUI":
                    prefab.AddComponent<UIPanel>();
                    prefab.AddComponent<TweenScale>();
                    var send = prefab.GetComponent("GiftSendUI");
                    // The rows it keeps are the list's own, found once the list is made.
                    var kept = (System.Array)Get(send, "DataInfoSlotList");
                    foreach (Component row in kept) Object.DestroyImmediate(row.gameObject);
                    Set(send, "DataInfoSlotList", System.Array.CreateInstance(kept.GetType().GetElementType(), 0));
                    var giftSlot = ListTemplate((Component)Get(send, "list"), "Melvator.UI.Slot.DataInfoSlot");
                    WireWith(((Component)Get(giftSlot, "btn")).gameObject, send, "OnSlotClick", giftSlot);
                    foreach (var tab in new[] { "Deco", "01000002", "02000001" })
                        WireWith(Child(prefab, tab), send, "OnTabClick", Child(prefab, tab));
                    foreach (var step in new[] { "BtnPlus", "BtnMinus" })
                    {
                        var trigger = ((Component)Get(send, step)).gameObject.AddComponent<UIEventTrigger>();
                        trigger.onPress.Add(new EventDelegate((MonoBehaviour)send, "OnChangeValuePress", trigger.gameObject));
                        trigger.onRelease.Add(new EventDelegate((MonoBehaviour)send, "OnChangeValueRelease"));
                    }
                    Wire((GameObject)Get(send, "BtnSend"), send, "OnSendBtnClick");
                    Wire(Child(prefab, "BtnClose"), send, "Close");
                    break;
                // The gift box: its tabs (all, from users, from the game), a row for each gift with its button to take it and its sender's
                // card on a tap, and the button that takes all.
                case "GiftBoxUI":
                    prefab.AddComponent<UIPanel>();
                    prefab.AddComponent<TweenScale>();
                    var box = prefab.GetComponent("GiftBoxUI");
                    var tabs = (System.Collections.Generic.List<GameObject>)Get(box, "tabs");
                    for (int i = 0; i < tabs.Count; i++)
                    {
                        tabs[i].AddComponent<UIToggle>().value = i == 0;
                        WireWith(tabs[i], box, "OnClickTab", tabs[i]);
                        tabs[i].SetActive(i < 3);
                    }
                    var boxSlot = ListTemplate((Component)Get(box, "scrollList"), "Melvator.UI.Slot.GiftBoxSlot");
                    WireWith(Child((GameObject)Get(boxSlot, "BtnContainer"), "BtnGet"), box, "OnClickGet", boxSlot.gameObject);
                    Wire(boxSlot.gameObject, boxSlot, "OnClickPlayerInfo");
                    Wire((GameObject)Get(box, "BtnGetAll"), box, "OnClickGetAll");
                    Wire(Child(prefab, "BtnClose"), box, "OnClose");
                    break;
                // The post: letters from the users who sent gift coins, the gift coins held, and the boxes they buy.
                case "PostUI":
                    prefab.AddComponent<UIPanel>();
                    prefab.AddComponent<TweenScale>();
                    var post = prefab.GetComponent("PostUI");
                    var letter = (GameObject)Get((Component)Get(post, "LeftPage"), "LetterTemplate");
                    Child(letter, "Name").AddComponent<UILabel>();
                    Child(letter, "Profile").AddComponent<UISprite>();
                    ((Component)Get(post, "SlotPrefab")).gameObject.SetActive(false);
                    Wire(Child(prefab, "BtnBuyGiftBox"), post, "OnClickBuyGiftBox");
                    Wire(Child(prefab, "BtnGiftCoinGuide"), post, "OpenGiftCoinGuide");
                    Wire(Child(prefab, "BtnClose"), post, "Close");
                    break;
                case "GiftCoinGuideUI":
                    prefab.AddComponent<UIPanel>();
                    Wire(Child(prefab, "BtnClose"), prefab.GetComponent("GiftCoinGuideUI"), "OnClose");
                    break;
                default: return false;
            }
            return true;
        }

        // The friends window: a toggle for each tab, and under contents a list for each tab whose rows
        // are copied from its template; a row of two friends, or one friend who needs help, or a social friend.
        static void BuildFriendsUI(GameObject prefab)
        {
            prefab.AddComponent<UIPanel>();
            prefab.AddComponent<TweenScale>();
            var ui = prefab.GetComponent("FriendsUI");
            var tabGrid = ((Component)Get(ui, "tabGrid")).gameObject;
            var contents = (GameObject)Get(ui, "contents");
            for (int i = 0; i < FriendTabs.Length; i++)
            {
                var tab = Child(tabGrid, FriendTabs[i]);
                tab.AddComponent<UIToggle>();
                WireWith(tab, ui, "OnToggleTab", tab);
                var content = Child(contents, FriendTabs[i]);
                Child(Child(content, "Default"), "Label").AddComponent<UILabel>();
                var slot = ListTemplate(Add(content, "Melvator.UI.ScrollList"), "Melvator.UI.Slot." + (i == 2 ? "FriendsHelpSlot" : i == 5 ? "FriendsFacebookSlot" : "FriendsSlotPair"));
                if (i == 2) Wire(slot.gameObject, slot, "Visit");
                else if (i != 5) Wire((GameObject)Get(slot, "BtnMore"), ui, "OnClickMoreView");
            }
            Set(ui, "TabSocialInvite", Child(tabGrid, "SocialInvite"));
            // The search tab: the field for a friend's code and its button.
            var search = (UILabel)Get(ui, "labelSearch");
            var input = search.gameObject.AddComponent<UIInput>();
            input.label = search;
            input.onSubmit.Add(Call(ui, "OnSearchFriends"));
            Wire(Child(Child(contents, "Search"), "BtnSearch"), ui, "OnSearchFriends");
            Wire(Child(prefab, "BtnClose"), ui, "Close");
        }

        /// <summary>The list's row to copy, inactive as a template is, carrying the row's script.</summary>
        static Component ListTemplate(Component list, string slot)
        {
            var template = (GameObject)Get(list, "TemplatePrefab");
            template.SetActive(false);
            return Add(template, slot);
        }

        /// <summary>A click runs the handler with an object of the prefab, as a prefab's button keeps it: a copy's calls point at the copy's own.</summary>
        static void WireWith(GameObject button, Component target, string method, Object arg)
        {
            (button.GetComponent<UIButton>() ?? button.AddComponent<UIButton>()).onClick.Add(new EventDelegate((MonoBehaviour)target, method, arg));
        }

        // The overlay on a visited farm: its follow button's sprite, the player's info and the help buttons.
        static void BuildFriendFarmUI(Component farmUI)
        {
            var friend = (Component)Get(farmUI, "friendState");
            var follow = (GameObject)Get(friend, "BtnFollowUnfollow");
            follow.AddComponent<UISprite>();
            Wire(follow, farmUI, "OnFriendToggleFollow");
            Wire((GameObject)Get(friend, "ProfileObject"), friend, "OnShowPlayerInfo");
            ((GameObject)Get(friend, "ProfileObject")).AddComponent<UISprite>();
            Wire((GameObject)Get(friend, "BtnGift"), farmUI, "OnFriendGift");
            Wire((GameObject)Get(friend, "BtnHelpTree"), friend, "OnClickBtnHelpTree");
            Wire((GameObject)Get(friend, "BtnHelpNpcQuest"), friend, "OnClickBtnHelpNpcQuest");
            Wire((GameObject)Get(friend, "BtnHelpAirship"), friend, "OnClickBtnHelpAirship");
        }
    }
}
