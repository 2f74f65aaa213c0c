/*
 * Drives the newbie event panel: a fixed, ordered chain of missions followed by one final reward.
 * SetData builds the mission and reward lists from ConstData rows, and list position is matched
 * against User.Instance.EventNewbie.Step, the player's current mission index. Start runs the
 * pieces in order: SetData, the one-time story check, UpdateInfo, InitMissions, then
 * UpdateMissions, and UpdateMissions needs the slots created by InitMissions. Submit, OnComplete
 * and GetReward each run a server action through ActionHelper and then refresh the slots with
 * UpdateMissions. After setup, Start refreshes the remaining-time label once per second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.EventQuest;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Data;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.Types;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
    public class EventNewbieUI : UIBase
    {
        #region Fields

        public Transform Portraits;
        public ProgressLabel LabelBalloon;
        public GameObject BtnStory;
        public UILabel LabelTimeLeft;

        public UIScrollView MissionScrollView;
        public UIGrid MissionGrid;

        public GameObject MissionSlotTemplate;

        public List<UISprite> RewardIcons;
        public List<UILabel> RewardLabels;
        public UILabel LabelRewardBtn;
        public UIButton BtnReward;

        #endregion

        #region Member variables

        /// <summary>
        /// One slot per mission in the same order as missions, filled lazily by InitMissions;
        /// UpdateMissions refuses to run unless the two lists have equal length.
        /// </summary>
        private List<EventNewbieSlot> missionSlots;

        private List<QuestMissionData> missions;
        private List<RewardData> rewards;

        /// <summary>
        /// Story key shown the first time this panel opens; it also forms part of the per-user
        /// PlayerPrefs flag.
        /// </summary>
        private string storyKey = "Story.Newbie.1";

        #endregion

        #region UIBase overrides

        public override void OnBackBtn()
        {
            Close();
        }

        #endregion

        #region Public: Member functions

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        #endregion

        #region MonoBehaviour functions

        /// <summary>
        /// Start is a coroutine so that it can wait a frame before resetting the scroll view and
        /// then keep updating the timer label.
        /// </summary>
        private IEnumerator Start()
        {
            EventNewbieInfo eventQuest = User.Instance.EventNewbie;
            if (eventQuest == null)
            {
                Close();
                yield break;
            }

            // SetData must run before the empty check and before UpdateInfo, which reads rewards.
            SetData();
            if (missions == null || missions.Count <= 0 || rewards == null || rewards.Count <= 0)
            {
                Close();
                yield break;
            }

            // The flag key joins the user id and the story key, so with user id 42 it becomes
            // "42.Story.Newbie.1" and each account on the device sees the story once.
            string playerPrefKey = string.Format("{0}.{1}", User.Instance.UserId.ToString(), storyKey);
            if (!string.IsNullOrEmpty(storyKey) && PlayerPrefs.GetInt(playerPrefKey, 0) == 0)
            {
                // The flag is set before ShowStory, so when ShowStory pushes a new EventNewbieUI,
                // that panel's Start finds 1 and goes straight to the mission list.
                PlayerPrefs.SetInt(playerPrefKey, 1);
                ShowStory();
                yield break;
            }

            UpdateInfo();

            InitMissions();
            UpdateMissions();

            // Waits one frame after the slots are added before resetting the scroll position.
            yield return null;
            MissionScrollView.ResetPosition();

            StaticObjects staticObject = StaticObjects.Instance;
            // This loop has no exit of its own and ends only when Unity stops the coroutine with
            // this component.
            while (true)
            {
                if (LabelTimeLeft != null)
                {
                    LabelTimeLeft.text = staticObject.EventNewbieRemainTimeStr;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        #endregion

        #region Private: Member functions

        private void SetData()
        {
            missions = new List<QuestMissionData>();
            // Mission rows are sorted by Id, so list index 0 is the first mission and index Step
            // is the mission in progress.
            List<EventNewbieData> newbieMissions = ConstData.Instance.EventNewbie.FindAll((x) => x.Type == NewbieDataType.Mission).OrderBy(x => x.Id).ToList();
            for (int i = 0; i < newbieMissions.Count; i++)
            {
                EventNewbieData newbieData = newbieMissions[i];
                // The row's DataId becomes ParamId, the item or facility id used by Submit,
                // ShortCut and the slot's display.
                missions.Add(new QuestMissionData { Type = newbieData.MissionType, ParamId = newbieData.DataId, Count = newbieData.Count });
            }

            rewards = new List<RewardData>();
            List<EventNewbieData> newbieRewards = ConstData.Instance.EventNewbie.FindAll((x) => x.Type == NewbieDataType.Reward).OrderBy(x => x.Id).ToList();
            for (int i = 0; i < newbieRewards.Count; i++)
            {
                EventNewbieData newbieData = newbieRewards[i];
                rewards.Add(new RewardData { Type = newbieData.RewardType, DataId = newbieData.DataId, Count = newbieData.Count });
            }
        }

        /// <summary>
        /// Closes this panel, opens StoryUI with storyKey and then pushes a new EventNewbieUI; it
        /// does nothing when the event info is null.
        /// </summary>
        public void ShowStory()
        {
            var eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                return;
            }

            Close();
            StoryUI story = UIManager.Instance.Open<StoryUI>();
            if (story != null)
            {
                story.Show(storyKey);
            }

            UIManager.Instance.Push<EventNewbieUI>();
        }

        public void Submit()
        {
            // A null event info is reported with the ExceedTimeLimit message and closes the panel.
            var eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Get("ResultType.ExceedTimeLimit.Text"));
                }
                Close();
                return;
            }

            // A Step at or past the mission count means every mission is done, so submitting does
            // nothing.
            if (eventNewbie.Step >= missions.Count)
            {
                return;
            }

            QuestMissionData mission = missions[eventNewbie.Step];
            // goalCount is what remains for this step. With mission.Count 10 and eventNewbie.Count
            // 4 it is 6.
            int goalCount = mission.Count - eventNewbie.Count;
            int ownCount = User.Instance.GetItemCount(mission.ParamId);
            if (ownCount > 0)
            {
                EventQuestSubmitSelectUI itemSelect = UIManager.Instance.Open<EventQuestSubmitSelectUI>();
                if (itemSelect != null)
                {
                    // The starting amount is goalCount when the player owns more than that, else
                    // half of what they own. With goal 6 and 20 owned it starts at 6 with a
                    // maximum of 6; with 5 owned it starts at 5 / 2 = 2 with a maximum of 5.
                    itemSelect.Show(SubmitSelectCallback, mission.ParamId, (goalCount < ownCount) ? goalCount : ownCount / 2);
                    itemSelect.MaxCount = Mathf.Min(goalCount, ownCount);
                }
            }
            else
            {
                // With none of the item owned, the panel closes and moves to the facility tied to
                // ParamId.
                ShortCut(mission.ParamId);
            }
        }

        private void SubmitSelectCallback(string itemId, int count)
        {
            // A zero or negative amount from the selector sends nothing.
            if (count <= 0)
            {
                return;
            }

            StartCoroutine(SubmitCoroutine(itemId, count));
        }

        private IEnumerator SubmitCoroutine(string itemId, int count)
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new EventNewbieSubmitAction(User.Instance.Context, itemId, count) { GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();

                UpdateMissions();

                List<DataInfo> resultReward = new List<DataInfo>();
                // The popup lists the experience and game money reported in the response, and
                // SetEarnedLevel is given the response's level value.
                resultReward.Add(new DataInfo { ObjectType = ObjectType.Exp, Count = response.EarnedExp });
                resultReward.Add(new DataInfo { ObjectType = ObjectType.Currency, DataId = "10100000", Count = response.EarnedGameMoney });

                RewardReceiveUI rewardReceive = UIManager.Instance.Open<RewardReceiveUI>();
                if (rewardReceive != null)
                {
                    rewardReceive.Show(resultReward, "Title.SubmitReward", "RewardReceive");
                    rewardReceive.SetEarnedLevel(response.EarnedLevel);
                }

                return true;
            }, (response) =>
            {
                UIManager.Instance.HideIndicator();

                // ExceedTimeLimit shows its alert and closes the panel; every other failure
                // returns false.
                if (response.Result == ResultType.ExceedTimeLimit)
                {
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("ResultType.ExceedTimeLimit.Text"));
                    }
                    Close();
                    return true;
                }
                return false;
            }, false);
        }

        /// <summary>
        /// Both ShortCut overloads close the panel before calling CommonHelper.MoveToFacility, one
        /// with an id and one with a scene transform.
        /// </summary>
        private void ShortCut(string paramId)
        {
            Close();
            CommonHelper.MoveToFacility(paramId, true);
        }

        private void ShortCut(Transform target)
        {
            Close();
            CommonHelper.MoveToFacility(target, true);
        }

        public void OnComplete()
        {
            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Get("ResultType.ExceedTimeLimit.Text"));
                }
                Close();
                return;
            }

            if (eventNewbie.Step >= missions.Count)
            {
                return;
            }

            QuestMissionData mission = missions[eventNewbie.Step];
            // Below the target, only FieldGather and BoardQuestComplete missions act, by jumping
            // to the field or to the farm board; other mission types do nothing here.
            if (eventNewbie.Count < mission.Count)
            {
                if (mission.Type == MissionType.FieldGather)
                {
                    ShortCut(Define.FieldId);
                }
                else if (mission.Type == MissionType.BoardQuestComplete)
                {
                    ShortCut(Farm.Farm.Instance.Board.transform);
                }
            }
            else
            {
                // With the target met, the server is asked to close this step.
                StartCoroutine(OnCompleteCoroutine());
            }
        }

        private IEnumerator OnCompleteCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new EventNewbiePartlyCompleteAction(User.Instance.Context) { GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();
                SetPartlyCompleteAndUpdate();
                return true;
            }, (response) =>
            {
                UIManager.Instance.HideIndicator();

                // AlreadyCompleted takes the same path as success, so the player sees the same
                // message and refresh either way.
                if (response.Result == ResultType.AlreadyCompleted)
                {
                    SetPartlyCompleteAndUpdate();
                    return true;
                }
                return false;
            }, false);
        }

        /// <summary>
        /// Shows the partly-done alert and refreshes the slots; it is shared by the success and
        /// AlreadyCompleted paths.
        /// </summary>
        private void SetPartlyCompleteAndUpdate()
        {
            AlertUI alert = UIManager.Instance.Open<AlertUI>();
            if (alert != null)
            {
                alert.Show(L.Get("Weekly.PartlyDone"));
            }

            UpdateMissions();
        }

        public void GetReward()
        {
            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            // The reward may be claimed only when every mission step is past and the reward is not
            // yet marked received.
            if (eventNewbie == null || eventNewbie.IsCompleted || eventNewbie.Step < missions.Count)
            {
                return;
            }

            StartCoroutine(GetRewardCoroutine());
        }

        private IEnumerator GetRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new EventNewbieGetRewardAction(User.Instance.Context, GameSettings.Locale) { GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine((response) =>
            {
                // IsCompleted is set locally so that the UpdateMissions call below disables the
                // button and labels it as received.
                User.Instance.EventNewbie.IsCompleted = true;
                
                
                CommonUI.Show(L.Get("Reward.Title.Reward"), string.Format("{0}\n{1}", L.Get("Label.EventQuestRewardReceived"), L.Get("Label.CheckGiftBoxLater")));

                UpdateMissions();

                return true;
            }, null, false);

            UIManager.Instance.HideIndicator();
        }

        private void UpdateInfo()
        {
            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                return;
            }

            LabelBalloon.Show(L.Get("EventNewbie.Desc"));

            // Only the portrait child whose name equals the "EventNewbieNpc" setting (default
            // "Eimit") stays active; all others are hidden.
            string npcKey = SettingData.GetSettingValue("EventNewbieNpc", "Eimit");
            for (int i = 0; i < Portraits.childCount; i++)
            {
                Transform tf = Portraits.GetChild(i);
                tf.gameObject.SetActive(tf.name.Equals(npcKey));
            }

            // RewardIcons is indexed with the RewardLabels index, so it needs at least as many
            // entries as RewardLabels.
            for (int i = 0; i < RewardLabels.Count; i++)
            {
                UILabel label = RewardLabels[i];
                UISprite sprite = RewardIcons[i];
                if (i < rewards.Count)
                {
                    RewardData rewardData = rewards[i];
                    label.text = rewardData.Count.ToString();

                    switch(rewardData.Type)
                    {
                        case ObjectType.Exp:
                            UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, sprite, "clover", 0.6f);
                            break;
                        case ObjectType.Facility:
                            UIHelper.SetDecoIcon(sprite, rewardData.DataId, 0.65f);
                            break;
                        case ObjectType.Item:
                            UIHelper.SetItemIcon(sprite, rewardData.DataId, 0.75f);
                            break;
                        case ObjectType.Cash:
                            UIHelper.SetItemIcon(sprite, "10200000", 1f);
                            break;
                        case ObjectType.Currency:
                            UIHelper.SetSprite(StaticObjects.Instance.ItemAtlas, sprite, rewardData.DataId, 0.85f);

                            CurrencyData currencyData;
                            // A MelvatorPoint currency icon at index 2 or later is widened to 68.
                            if (i >= 2 && ConstData.Instance.Currency.TryGetValue(rewardData.DataId, out currencyData) && currencyData.Type == CurrencyType.MelvatorPoint)
                            {
                                sprite.width = 68;
                            }

                            break;
                    }

                    // The first two icons are set to width 38 after the switch, so this width
                    // replaces any width set above.
                    if (i < 2)
                    {
                        sprite.width = 38;
                    }
                }
                else
                {
                    // Labels past the end of rewards are hidden; their icons are left as they
                    // were.
                    label.gameObject.SetActive(false);
                }
            }
        }

        private void InitMissions()
        {
            var eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                return;
            }

            // Creates one active slot per mission from MissionSlotTemplate under MissionGrid. A
            // failed clone or a missing EventNewbieSlot stops the loop early, and UpdateMissions
            // then sees unequal counts and does nothing.
            for (int i = 0; i < missions.Count; i++)
            {
                GameObject go = NGUITools.AddChild(MissionGrid.gameObject, MissionSlotTemplate);
                if (go == null)
                {
                    return;
                }

                EventNewbieSlot slot = go.GetComponent<EventNewbieSlot>();
                if (slot == null)
                {
                    return;
                }

                go.SetActive(true);

                if (missionSlots == null)
                {
                    missionSlots = new List<EventNewbieSlot>();
                }

                missionSlots.Add(slot);
            }
        }

        /// <summary>
        /// Sets each slot's state from Step: the slot at Step is current, slots below it are done,
        /// and slots above it are locked. With 5 missions and Step 2, slots 0 and 1 are done, 2 is
        /// current, and 3 and 4 are locked.
        /// </summary>
        private void UpdateMissions()
        {
            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null || missions.Count != missionSlots.Count)
            {
                return;
            }

            bool isPrevExist = false;

            int step = eventNewbie.Step;
            for (int i = 0; i < missionSlots.Count; i++)
            {
                EventNewbieSlot slot = missionSlots[i];
                if (slot == null)
                {
                    continue;
                }

                if (step == i)
                {
                    slot.SetCurrent(i, missions[i]);
                }
                else if (step > i)
                {
                    slot.SetPrev(i, missions[i]);
                    // Each finished slot is moved to the end of the sibling order, so in the
                    // example the order becomes 2, 3, 4, 0, 1.
                    slot.transform.SetAsLastSibling();
                    isPrevExist = true;
                }
                else
                {
                    slot.SetNext(i, missionSlots.Count);
                }
            }

            // Reposition is called only when some slot was moved to the end.
            if (isPrevExist)
            {
                MissionGrid.Reposition();
            }

            // The reward button is enabled only when every step is passed and the reward is not
            // yet received; otherwise it shows "Received" or the plain reward text in the disabled
            // style.
            if (eventNewbie.Step >= missions.Count && !eventNewbie.IsCompleted)
            {
                LabelRewardBtn.text = L.Get("Btn.Reward");
                LabelRewardBtn.effectColor = ConstButtonColor.labelOutlineEnabledYellow;
                BtnReward.isEnabled = true;
            }
            else
            {
                LabelRewardBtn.text = eventNewbie.IsCompleted ? L.Get("Received") : L.Get("Btn.Reward");
                LabelRewardBtn.effectColor = ConstButtonColor.labelOutlineDisabledYellow;
                BtnReward.isEnabled = false;
            }
        }

        #endregion
    }
}
