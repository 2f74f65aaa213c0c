/*
 * Shows the adventure quest of the player, or of the visited user while visiting, and hands every
 * button event to an AdvMainUIHelperMine created in Start. The helper then calls back into the
 * public Init, Set and Check methods to draw the slots, the rewards and the button states.
 * SelectedIndex starts at -1, so help and fill do nothing until OnSelect picks a valid slot.
 * SetRewardInfo and SetEarnedLevel cache values that PlayTweenComplete later passes to
 * AdvRewardUI, so they must run before the completion is played.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    /// <summary>
    /// The adventure quest screen: the airship's orders, one slot each, the reward of the quest and
    /// of the selected order, the time left, and the help, fill and complete buttons. What each
    /// event does is left to an AdvMainUIHelper for the quest shown.
    /// </summary>
    public class AdvMainUI : UIBase
    {
        /// <summary>
        /// The four slot lists run in parallel and share the indexes of info.Orders. InitItems
        /// walks ItemIcons and uses the same index in the other lists, so each list needs at least
        /// as many entries as ItemIcons.
        /// </summary>
        public List<UISprite> ItemIcons;
        public List<UILabel> ItemCounts;
        public List<GameObject> CompleteMarks;
        public List<GameObject> HelpMarks;

        public UILabel LabelTime;
        public UILabel LabelGuide;
        public GameObject ContainerRewardEach;
        public UILabel LabelEachExp;
        public UILabel LabelEachGameMoney;
        public UILabel LabelHelpedUser;

        public UILabel LabelRewardExp;
        public UILabel LabelRewardGameMoney;
        public UILabel LabelRewardMelvatorPoint;
        public UISprite IconRewardMelvatorPoint;
        public UISprite IconRewardSpecial;
        public UILabel LabelRewardSpecial;

        public GameObject ContainerMelvatorReward;
        public UILabel LabelMelvatorExp;
        public UILabel LabelMelvatorEnergy;
        public UILabel LabelMelvatorReward;
        public UILabel LabelEarnedLevel;

        public GameObject ContainerComplete;
        public UILabel LabelComplete;

        public UIButton BtnHelp;
        public UIButton BtnFill;
        public UIButton BtnComplete;
        public UILabel LabelSelectedMelvator;

        /// <summary>
        /// -1 means no slot is selected. OnHelp, OnFill and CheckHelpStatus test for it before they
        /// index info.Orders.
        /// </summary>
        public int SelectedIndex { get; private set; }

        /// <summary>
        /// The worker that goes along on completion; none when empty.
        /// </summary>
        public string SelectedMelvator { get; set; }

        private AdvMainUIHelper helper;
        private AdvInfo info;

        // The reward shown, handed to AdvRewardUI when the quest is completed.
        private int rewardExp, rewardGameMoney, rewardMelvatorPoint, earnedLevel;
        private CountData rewardSpecial;
        private string rewardMelvatorPointId;

        void Start()
        {
            SelectedIndex = -1;
            SelectedMelvator = string.Empty;
            // When visiting, the quest comes from the visited user. Otherwise it is the player's
            // own.
            info = User.Instance.IsVisiting ? User.Instance.VisitingUser.AdvQuest : User.Instance.AdvQuest;
            // The helper is built after info is set, so onStart can already read the quest.
            helper = new AdvMainUIHelperMine(this, info);
            helper.onStart();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void OnSelect(GameObject slot)
        {
            // The slot is found by matching the clicked game object against the icons, skipping
            // null entries. A slot with no matching order is ignored, so SelectedIndex stays in
            // range.
            int index = ItemIcons.FindIndex(x => x != null && x.gameObject == slot);
            if (index < 0 || info.Orders == null || index >= info.Orders.Count)
            {
                return;
            }
            SelectedIndex = index;
            // The second argument is true only for an order that is both completed and marked as a
            // helped slot.
            helper.onSelect(index, info.Orders[index].IsCompleted && info.IsHelpedSlot(index));
        }

        public void OnHelp()
        {
            if (SelectedIndex >= 0)
            {
                helper.onHelp(SelectedIndex);
            }
        }

        /// <summary>
        /// Fills the selected order with the player's items; what is missing is offered for cash
        /// and paid by the fill itself.
        /// </summary>
        public void OnFill()
        {
            // SelectedIndex is set only by OnSelect, after a range check, so it indexes a real
            // order here. Completed orders cannot be filled again.
            if (SelectedIndex < 0 || info.Orders[SelectedIndex].IsCompleted)
            {
                return;
            }
            AdvQuestPartInfo order = info.Orders[SelectedIndex];
            // Example: the order needs 10 and the player holds 7, so lack is 3 and the buy window
            // offers 3. Holding 12 gives -2, and the fill goes ahead directly.
            int lack = order.Count - User.Instance.GetItemCount(order.DataId);
            if (lack <= 0)
            {
                // Null material means nothing has to be bought for this fill.
                helper.onPartlyCompleteCallback(null);
                return;
            }
            var material = new Dictionary<string, int> { { order.DataId, lack } };
            BuyResourceUI buyResourceUI = UIManager.Instance.Open<BuyResourceUI>();
            if (buyResourceUI != null)
            {
                // The buy window gets the same helper callback as the direct path above, together
                // with the shortfall.
                buyResourceUI.SetInfoWithoutAction(material, helper.onPartlyCompleteCallback);
                buyResourceUI.Show(material, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Lists the workers of the adventure skill; the one picked goes along on completion.
        /// </summary>
        public void OnSelectMelvator()
        {
            MelvatorSelectUI selectUI = UIManager.Instance.Open<MelvatorSelectUI>();
            if (selectUI != null)
            {
                selectUI.Show(SkillType.Adv, objectId =>
                {
                    SelectedMelvator = objectId;
                    // The label shows the name of the worker looked up by the id that the select
                    // window returns. The last lambda only closes that window.
                    LabelSelectedMelvator.text = User.Instance.Qltons[objectId].Name;
                }, ui => UIManager.Instance.Close(ui));
            }
        }

        public void OnComplete()
        {
            helper.onComplete();
        }

        public void SetBtnActive(bool isActive)
        {
            BtnHelp.gameObject.SetActive(isActive);
            BtnFill.gameObject.SetActive(isActive);
            BtnComplete.gameObject.SetActive(isActive);
        }

        public void InitItems()
        {
            for (int i = 0; i < ItemIcons.Count; i++)
            {
                // Slots past the number of orders are hidden, as are all slots when there are no
                // orders.
                bool exists = info.Orders != null && i < info.Orders.Count;
                ItemIcons[i].gameObject.SetActive(exists);
                if (exists)
                {
                    UIHelper.SetItemIcon(ItemIcons[i], info.Orders[i].DataId);
                    SetSlotInfo(i, info.Orders[i].IsCompleted, false);
                    // The help mark is shown only on helped orders that are still open.
                    HelpMarks[i].SetActive(info.IsHelpedSlot(i) && !info.Orders[i].IsCompleted);
                }
            }
            SetRewardInfo(info.RewardExp, info.RewardGameMoney, info.RewardMelvatorPoint, info.RewardSpecial, info.RewardMelvatorPointId);
        }

        public void SetSlotInfo(int index, bool isCompleted, bool isNewlyCompleted)
        {
            AdvQuestPartInfo order = info.Orders[index];
            CompleteMarks[index].SetActive(isCompleted);
            // A completed slot shows only the required count. An open one shows held/required,
            // e.g. "7/10".
            ItemCounts[index].text = isCompleted ? order.Count.ToString() :
                string.Format("{0}/{1}", User.Instance.GetItemCount(order.DataId), order.Count);
            if (isNewlyCompleted)
            {
                // A slot that has just been completed loses its help mark.
                HelpMarks[index].SetActive(false);
            }
        }

        public void SetSlotHelp(int index)
        {
            HelpMarks[index].SetActive(true);
            // The help button is rechecked at once, so the slot that was just helped cannot be
            // helped again.
            CheckHelpStatus();
        }

        /// <summary>
        /// Complete takes every order filled; with none filled it gives the quest up.
        /// </summary>
        public void CheckCompleteStatus()
        {
            // Example: with 3 orders and 1 filled, the button is disabled. With 0 or all 3 filled,
            // it is enabled. With no orders at all, it is disabled.
            BtnComplete.isEnabled = info.Orders != null && (info.IsCompletedAll() || !info.Orders.Exists(x => x.IsCompleted));
        }

        public void CheckHelpStatus()
        {
            // Help needs a selection, an open order and a slot that has not been helped yet.
            BtnHelp.isEnabled = SelectedIndex >= 0 && !info.Orders[SelectedIndex].IsCompleted && !info.IsHelpedSlot(SelectedIndex);
        }

        public void UpdateTime(long remainTime)
        {
            LabelTime.text = Timer.ToString(remainTime);
        }

        public void InitContainerReward()
        {
            ContainerRewardEach.SetActive(false);
            LabelHelpedUser.text = string.Empty;
        }

        public void SetContainerRewardGuideLabel(bool isActive)
        {
            LabelGuide.gameObject.SetActive(isActive);
            if (isActive)
            {
                ContainerRewardEach.SetActive(false);
            }
        }

        public void SetContainerRewardEachInfo(int index, AdvQuestPartInfo order)
        {
            LabelGuide.gameObject.SetActive(false);
            ContainerRewardEach.SetActive(true);
            LabelEachExp.text = order.RewardExp.ToString();
            LabelEachGameMoney.text = order.RewardGameMoney.ToString();
        }

        public void SetContainerRewardHelpedInfo(AdvQuestPartInfo order, int index)
        {
            LabelGuide.gameObject.SetActive(false);
            LabelHelpedUser.text = order.HelpedUserInfo != null ? order.HelpedUserInfo.Name : string.Empty;
        }

        public void SetRewardInfo(int exp, int gameMoney, int melvatorPoint, CountData special, string melvatorPointId)
        {
            // The values are cached for AdvRewardUI, which PlayTweenComplete opens.
            rewardExp = exp;
            rewardGameMoney = gameMoney;
            rewardMelvatorPoint = melvatorPoint;
            rewardSpecial = special;
            rewardMelvatorPointId = melvatorPointId;
            LabelRewardExp.text = exp.ToString();
            LabelRewardGameMoney.text = gameMoney.ToString();
            LabelRewardMelvatorPoint.text = melvatorPoint.ToString();
            // The point icon changes only when an id is given. Otherwise it keeps its current
            // sprite.
            if (!string.IsNullOrEmpty(melvatorPointId))
            {
                UIHelper.SetItemIcon(IconRewardMelvatorPoint, melvatorPointId);
            }
            // The special reward needs a data id. Its count label is written only in that case.
            bool hasSpecial = special != null && !string.IsNullOrEmpty(special.DataId);
            IconRewardSpecial.gameObject.SetActive(hasSpecial);
            if (hasSpecial)
            {
                UIHelper.SetItemIcon(IconRewardSpecial, special.DataId);
                LabelRewardSpecial.text = special.Count.ToString();
            }
        }

        public void SetMelvatorRewardInfo(int exp, int energy, DataInfo reward)
        {
            ContainerMelvatorReward.SetActive(true);
            LabelMelvatorExp.text = exp.ToString();
            LabelMelvatorEnergy.text = energy.ToString();
            // The label shows the item name and count as "name xN", or stays empty when there is
            // no reward.
            LabelMelvatorReward.text = reward != null ? string.Format("{0} x{1}", L.Item(reward.DataId), reward.Count) : string.Empty;
        }

        public void SetEarnedLevel(int earnedLevel)
        {
            this.earnedLevel = earnedLevel;
            // The label is hidden for zero or less, but its text is still written.
            LabelEarnedLevel.gameObject.SetActive(earnedLevel > 0);
            LabelEarnedLevel.text = earnedLevel.ToString();
        }

        /// <summary>
        /// Shows how the quest ended: completed, with its reward window, or given up for a new one.
        /// </summary>
        public void PlayTweenComplete(bool isCompleted)
        {
            // The indicator and all three action buttons are hidden before the result is shown.
            UIManager.Instance.HideIndicator();
            SetBtnActive(false);
            ContainerComplete.SetActive(true);
            LabelComplete.text = L.Get(isCompleted ? "Adv.Complete" : "Adv.Rescan.Title");
            // The reward window opens only for a completed quest. A quest that was given up shows
            // just the rescan title.
            AdvRewardUI rewardUI = isCompleted ? UIManager.Instance.Open<AdvRewardUI>() : null;
            if (rewardUI != null)
            {
                rewardUI.Init(rewardExp, earnedLevel, rewardGameMoney, rewardMelvatorPoint, rewardSpecial, rewardMelvatorPointId);
            }
        }
    }
}
