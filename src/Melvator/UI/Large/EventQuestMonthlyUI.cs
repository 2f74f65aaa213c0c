/*
 * Shows the monthly event quest as a row of slots whose indexes match the Missions and Progress
 * arrays of User.Instance.EventQuestMonthly. Submit opens a count picker for a slot's item and
 * records the slot in missionIdx, which the picker's callback and the submit request then use;
 * Reward records missionIdx the same way before asking for that mission's reward. Every response
 * replaces the stored quest info and redraws the slots. Close also redraws the farm quest object
 * so its animation matches the new state.
 */
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.EventQuest;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class EventQuestMonthlyUI : UIBase
    {
        public List<EventQuestMonthlySlot> Slots;
        public UILabel LabelTimeLeft;

        /// <summary>
        /// Index of the slot last passed to Submit or Reward; the later callback and coroutine read
        /// it, so a second Submit before the picker returns changes which mission is sent.
        /// </summary>
        private int missionIdx;

        #region Event
        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);

            if (null != Farm.Farm.Instance.MonthlyQuestObject)
                Farm.Farm.Instance.MonthlyQuestObject.DrawMonthlyQuestObject();
        }
        #endregion

        #region Reward
        public void Reward(EventQuestMonthlySlot target)
        {
            // Missing quest info is treated as an ended event: an alert is shown and the window
            // closes without a request.
            if (null == User.Instance.EventQuestMonthly)
            {
                AlertUI alertUI = (AlertUI)UIManager.Instance.Open<AlertUI>();
                if (alertUI != null)
                    alertUI.Show(L.Get("ResultType.ExceedTimeLimit.Text"));

                Close();
                return;
            }

            missionIdx = Slots.IndexOf(target);

            StartCoroutine(GetRewardCoroutine());
        }

        private IEnumerator GetRewardCoroutine()
        {
            // The indicator is hidden only after the request helper's coroutine has finished.
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseQuestList> helper = new ActionHelper<ResponseQuestList>(
                    new EventQuestMonthlyGetRewardAction(User.Instance.Context, missionIdx, GameSettings.Locale) { GameObject = gameObject }, false, false);

            yield return helper.StartCoroutine(
                    (response) =>
                    {
                        User.Instance.EventQuestMonthly = response.EventQuestMonthly;

                        // When every reward has been received, only the claimed slot is marked as
                        // done; otherwise all slots are redrawn from the new current step.
                        if (User.Instance.EventQuestMonthly.IsRewardReceivedAll())
                        {
                            Slots[missionIdx].SetPrev(missionIdx);
                        }
                        else
                        {
                            UpdateMissions();
                        }

                        CommonUI.Show(L.Get("Reward.Title.Reward"), L.Get("Label.EventQuestRewardReceived") + "\n" + L.Get("Label.CheckGiftBoxLater"));
                        return true;
                    }
            );

            UIManager.Instance.HideIndicator();
        }
        #endregion

        #region Submit
        public void Submit(EventQuestMonthlySlot target)
        {
            if (null == target) return;

            EventQuestMonthlyInfo eqmInfo = User.Instance.EventQuestMonthly;

            if (null == eqmInfo)
            {
                AlertUI alertUI = (AlertUI)UIManager.Instance.Open<AlertUI>();
                if (alertUI != null)
                    alertUI.Show(L.Get("ResultType.ExceedTimeLimit.Text"));

                Close();
                return;
            }

            int idx = Slots.IndexOf(target);

            // The slot index also indexes Missions and Progress, so Slots must be ordered like the
            // quest's missions.
            QuestMissionData qmData = eqmInfo.Missions[idx];

            int goalCount = qmData.Count;
            int curCount = eqmInfo.Progress[idx];
            int remain = goalCount - curCount;
            int itemHave = User.Instance.GetItemCount(qmData.ParamId);

            EventQuestSubmitSelectUI submitSelectUI = (EventQuestSubmitSelectUI)UIManager.Instance.Open<EventQuestSubmitSelectUI>();
            if (submitSelectUI != null)
            {
                // The suggested count is the whole remainder when the player holds more than
                // needed, else half their stock, while the maximum is the smaller of the two:
                // remain 5 with 8 held gives 5 and 5, remain 10 with 6 held gives 3 and 6.
                submitSelectUI.Show(SubmitSelectCallback, qmData.ParamId, remain < itemHave ? remain : itemHave / 2);
                submitSelectUI.MaxCount = Mathf.Min(remain, itemHave);
            }

            missionIdx = idx;
        }

        private void SubmitSelectCallback(string itemId, int count)
        {
            // A cancelled or zero choice sends nothing.
            if (count <= 0)
                return;

            StartCoroutine(SubmitCoroutine(itemId, count));
        }

        private IEnumerator SubmitCoroutine(string itemId, int count)
        {
            yield return null;

            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseQuestList> helper = new ActionHelper<ResponseQuestList>(
                    new EventQuestMonthlySubmitAction(User.Instance.Context, missionIdx, itemId, count) { GameObject = gameObject }, false, false);

            yield return helper.StartCoroutine(
                    (response) =>
                    {
                        User.Instance.EventQuestMonthly = response.EventQuestMonthly;

                        UpdateMissions();

                        List<DataInfo> dataInfoList = new List<DataInfo>();
                        // The reward popup lists the experience and game money taken from the
                        // response, and the level gain is passed to it separately.
                        dataInfoList.Add(new DataInfo() { ObjectType = ObjectType.Exp, Count = response.EarnedExp });
                        dataInfoList.Add(new DataInfo() { ObjectType = ObjectType.Currency, DataId = "10100000", Count = response.EarnedGameMoney });

                        RewardReceiveUI rewardReceiveUI = (RewardReceiveUI)UIManager.Instance.Open<RewardReceiveUI>();

                        if (rewardReceiveUI != null)
                        {
                            rewardReceiveUI.Show(dataInfoList, "Title.SubmitReward", "RewardReceive");
                            rewardReceiveUI.SetEarnedLevel(response.EarnedLevel);
                        }
                        return true;
                    }
            );

            UIManager.Instance.HideIndicator();
        }
        #endregion

        IEnumerator Start()
        {
            UpdateMissions();

            // Refreshes the remaining-time text once per second for as long as the label is
            // assigned; the coroutine ends with the component.
            while (null != LabelTimeLeft)
            {
                LabelTimeLeft.text = StaticObjects.Instance.EventQuestMonthlyRemainTimeStr;
                yield return new WaitForSeconds(1f);
            }
        }

        private void UpdateMissions()
        {
            EventQuestMonthlyInfo eqmInfo = User.Instance.EventQuestMonthly;

            if (null == eqmInfo) return;

            // Slots before the current step are shown as done, the current one as active and later
            // ones as upcoming; with current step 2, slots 0 and 1 use SetPrev, slot 2 uses
            // SetCurrent and the rest use SetNext.
            int current = eqmInfo.GetCurrentStep();

            for (int i = 0; i < Slots.Count; i++)
            {
                EventQuestMonthlySlot slot = Slots[i];

                if (null == slot)
                    continue;

                if (current == i)
                    slot.SetCurrent(i);
                else if (current > i)
                    slot.SetPrev(i);
                else
                    slot.SetNext(i);
            }
        }
    }
}
