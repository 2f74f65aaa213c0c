// The start: quests, NPC orders, the board, achievements, login rewards, tutorial and story, completed as their prefabs hold them.
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildQuestPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                // A quest: its story balloon is a label typed out, its button completes the quest or closes.
                case "QuestUI":
                    var quest = prefab.GetComponent("QuestUI");
                    ((Component)Get(quest, "labelBalloon")).gameObject.AddComponent<UILabel>();
                    Wire(((Component)Get(quest, "btnOk")).gameObject, quest, "OnOk");
                    Wire(Child((GameObject)Get(quest, "CloseBtnContainer"), "BtnClose"), quest, "OnClose");
                    Wire(Child(prefab, "BtnReplay"), quest, "OnReplay");
                    break;
                // A story: balloons, each a widget whose label types itself out, added one by one; a tap shows the next, skip closes.
                case "StoryUI":
                    var story = prefab.GetComponent("StoryUI");
                    var balloon = (GameObject)Get(story, "BalloonPrefab");
                    balloon.AddComponent<UIWidget>();
                    var said = Add(balloon, "Melvator.UI.Screen.StoryBalloon");
                    ((Component)Get(said, "progressLabel")).gameObject.AddComponent<UILabel>();
                    Wire(((Component)Get(story, "BtnSkip")).gameObject, story, "Close");
                    break;
                // The tutorial's name: a text field that counts its letters, the error line, and OK that submits the name.
                case "TutorialInputNameUI":
                    var inputName = prefab.GetComponent("TutorialInputNameUI");
                    ((UIInput)Get(inputName, "input")).onChange.Add(Call(inputName, "OnChange"));
                    Wire(Child(prefab, "BtnSubmit"), inputName, "Ok");
                    break;
                // The month's login rewards: a slot to copy for each day, and the button that closes the window.
                case "LoginMonthlyRewardUI":
                    var month = prefab.GetComponent("LoginMonthlyRewardUI");
                    var daySlot = (GameObject)Get(month, "Slot");
                    Add(daySlot, "Melvator.UI.Slot.LoginRewardSlot");
                    daySlot.SetActive(false);
                    Wire((GameObject)Get(month, "Btn"), month, "OnClose");
                    break;
                // A new or returning user's week of login rewards: a slot to each day, and the button that closes the window.
                case "LoginRewardForNewReturnedUserUI":
                    var week = prefab.GetComponent("LoginRewardForNewReturnedUserUI");
                    foreach (Component day in Trim(week, "Slot", 7))
                        ((GameObject)Get(day, "Container")).AddComponent<UIWidget>();
                    Wire((GameObject)Get(week, "Btn"), week, "OnClose");
                    // Its opening's end plays today's icon, which brings the close button back.
                    prefab.AddComponent<TweenScale>().onFinished.Add(Call(week, "PlayTweenIcon"));
                    break;
                // A farm's board: its articles in a list of slots, and the buttons that write, refresh and close.
                case "BoardUI":
                    var board = prefab.GetComponent("BoardUI");
                    var article = (GameObject)Get((Component)Get(board, "list"), "TemplatePrefab");
                    article.SetActive(false);
                    Add(article, "Melvator.UI.Slot.BoardSlot");
                    Wire(Child(prefab, "BtnWrite"), board, "OnBoardWrite");
                    Wire(Child(prefab, "BtnRefresh"), board, "OnBoardRefresh");
                    Wire(Child(prefab, "BtnClose"), board, "OnClose");
                    break;
                // Writing an article: the text field counts its letters, the secret check marks it secret, its button writes.
                case "BoardWriteUI":
                    var write = prefab.GetComponent("BoardWriteUI");
                    ((UIInput)Get(write, "InputChat")).onChange.Add(Call(write, "OnChatChange"));
                    var secret = (GameObject)Get(write, "CheckSecret");
                    secret.AddComponent<UIToggle>().onChange.Add(Call(write, "OnCheckSecretChanged", secret));
                    Wire(((Component)Get(write, "LabelBtnWrite")).gameObject, write, "OnWrite");
                    Wire(Child(prefab, "BtnClose"), write, "OnClose");
                    break;
                // The house's achievements: the daily and main tabs, a list of slots, each with its progress and collect button.
                case "AchievementUI":
                    var achievement = prefab.GetComponent("AchievementUI");
                    foreach (GameObject tab in Trim(achievement, "tabs", 2))
                    {
                        tab.AddComponent<UIToggle>();
                        Wire(tab, achievement, "OnClickTab", tab);
                    }
                    var goal = (GameObject)Get((Component)Get(achievement, "ScrollList"), "TemplatePrefab");
                    goal.SetActive(false);
                    Add(goal, "Melvator.UI.Slot.AchievementSlot");
                    Wire(Child(prefab, "BtnClose"), achievement, "Close");
                    break;
                // An achievement's popup: a tap opens the achievements, the end of its tween, a few seconds on, takes it away.
                case "AchievementCompleteUI":
                    var popup = prefab.GetComponent("AchievementCompleteUI");
                    Wire(prefab, popup, "OpenUI");
                    var shown = prefab.AddComponent<TweenScale>();
                    shown.delay = 4f;
                    Set(popup, "tweenScale", shown);
                    shown.onFinished.Add(Call(popup, "OnFinish"));
                    break;
                // The NPC orders: a slot to each order with its boxes to fill and its rewards, the popup of a chosen box
                // with its fill and help buttons, and each slot's repair and instant call buttons.
                case "NpcQuestUI":
                    var orders = prefab.GetComponent("NpcQuestUI");
                    var slots = Trim(orders, "Slot", 4);
                    foreach (Component order in slots)
                    {
                        var boxes = (GameObject)Get(order, "ContainerBox");
                        foreach (Component box in Trim(order, "Box", 5))
                        {
                            box.transform.SetParent(boxes.transform, false);
                            Wire(box.gameObject, box, "OnSelectBox");
                            // Only the owner's Show puts up the help to take in.
                            ((GameObject)Get(box, "HelpReceiveObj")).SetActive(false);
                        }
                        var rewards = (GameObject)Get(order, "ContainerReward");
                        foreach (Component reward in Trim(order, "Reward", 5))
                        {
                            reward.transform.SetParent(rewards.transform, false);
                            Wire(reward.gameObject, reward, "OnGetReward");
                        }
                        Under(order, "ContainerLocked", "BtnRepair", "LabelRepairPrice");
                        Under(order, "ContainerWait", "LabelWaitTime", "LabelInstantCash");
                        Wire((GameObject)Get(order, "BtnRepair"), order, "OnRepair");
                        Wire(Child((GameObject)Get(order, "ContainerWait"), "BtnInstantCall"), order, "OnInstantCall");
                    }
                    Under(orders, "Popup", "PopupArrow", "IconPopup", "LabelCountPopup", "BtnHelpEnabled", "BtnHelpDisabled");
                    Under(orders, "PopupHelp", "PopupHelpArrow", "IconPopupHelp", "LabelCountPopupHelp", "LabelExp", "LabelGameMoney");
                    Under(orders, "PopupHelpedInfo", "PopupHelpedInfoArrow", "HelpedProfileObj", "LabelHelpedLevel", "LabelHelpedName");
                    Wire(Child((GameObject)Get(orders, "Popup"), "BtnPartlyComplete"), orders, "OnPartlyComplete");
                    Wire(Child((GameObject)Get(orders, "PopupHelp"), "BtnPartlyComplete"), orders, "OnPartlyComplete");
                    Wire((GameObject)Get(orders, "BtnHelpEnabled"), orders, "OnHelp");
                    Wire(Child(prefab, "BtnClose"), orders, "OnClose");
                    break;
                // The board quests: a slot to each order, a tap chooses it; the chosen order's items; complete, discard and buy.
                case "BoardQuestUI":
                    var boardQuests = prefab.GetComponent("BoardQuestUI");
                    foreach (Component order in (System.Collections.IList)Get(boardQuests, "slots"))
                        Wire(((Component)Get(order, "sprite")).gameObject, order, "SelectQuest");
                    Wire(Child(prefab, "BtnClose"), boardQuests, "OnClose");
                    break;
                default: return false;
            }
            return true;
        }

        /// <summary>The prefab's list holds as many placeholders as it has items: the others go.</summary>
        static System.Collections.IList Trim(Component owner, string field, int count)
        {
            var list = (System.Collections.IList)Get(owner, field);
            while (list.Count > count)
            {
                Object.DestroyImmediate(list[count] as GameObject ?? ((Component)list[count]).gameObject);
                list.RemoveAt(count);
            }
            return list;
        }

        /// <summary>The owner's objects of the named fields sit in its container.</summary>
        static void Under(Component owner, string container, params string[] fields)
        {
            var parent = (GameObject)Get(owner, container);
            foreach (var field in fields)
            {
                var value = Get(owner, field);
                var go = value as GameObject ?? ((Component)value).gameObject;
                go.transform.SetParent(parent.transform, false);
            }
        }

        // The farm screen's quest list: each quest's button shows its title, and a mark when it can be completed.
        static void BuildQuestList(Component questList)
        {
            var template = (GameObject)Get(questList, "QuestButtonTemplate");
            Child(template, "Title").AddComponent<UILabel>();
            Child(template, "Complete");
        }
    }
}
