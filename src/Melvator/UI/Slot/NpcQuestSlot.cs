/*
 * One quest of the NPC order board. A quest slot past the farm's quests is locked, and the first
 * locked one offers the repair that opens it. Until the quest's NPC arrives (StartedAt), the slot
 * counts down and offers to call it at once for cash. Then it shows the boxes to fill and, once
 * every box is filled, the rewards; when the last reward is taken the quest is completed and the
 * next order takes its place. A visitor sees only the boxes of quests whose NPC is there.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class NpcQuestSlot : MonoBehaviour
    {
        public List<NpcQuestBoxSlot> Box;
        public List<NpcQuestRewardSlot> Reward;

        public GameObject ContainerBox;
        public GameObject ContainerReward;

        public GameObject ContainerWait;
        public UILabel LabelWaitTime;
        public UILabel LabelInstantCash;

        public GameObject ContainerLocked;
        public GameObject BtnRepair;
        public UILabel LabelRepairPrice;

        private NpcQuestUI ui;
        private NpcQuestUIHelper helper;
        private int questIdx;

        public void Init(NpcQuestUI ui, NpcQuestUIHelper helper, int questIdx, int npcQuestNum)
        {
            SetTarget(ui, helper, questIdx);

            NpcQuestData data = null;
            if (questIdx >= npcQuestNum)
            {
                ShowContainer(ContainerLocked);
                bool canRepair = questIdx == npcQuestNum && ConstData.Instance.NpcQuest.TryGetValue(questIdx + 1, out data);
                BtnRepair.SetActive(canRepair);
                if (canRepair)
                {
                    LabelRepairPrice.text = data.Count.ToString();
                }
                return;
            }

            NpcQuestModel quest = helper.GetQuest(questIdx);
            if (quest.StartedAt > Timer.GetTimestamp())
            {
                ShowContainer(ContainerWait);
                StartCoroutine(WaitCoroutine(quest));
                return;
            }

            ShowQuest(quest, true);
        }

        public void InitFriend(NpcQuestUI ui, NpcQuestUIHelper helper, int questIdx)
        {
            SetTarget(ui, helper, questIdx);

            NpcQuestModel quest = helper.GetQuest(questIdx);
            if (quest == null || quest.StartedAt > Timer.GetTimestamp())
            {
                ShowContainer(ContainerLocked);
                BtnRepair.SetActive(false);
                return;
            }

            ShowQuest(quest, false);
        }

        private void SetTarget(NpcQuestUI ui, NpcQuestUIHelper helper, int questIdx)
        {
            this.ui = ui;
            this.helper = helper;
            this.questIdx = questIdx;
            StopAllCoroutines();
        }

        private void ShowContainer(GameObject container)
        {
            ContainerLocked.SetActive(container == ContainerLocked);
            ContainerWait.SetActive(container == ContainerWait);
            ContainerBox.SetActive(container == ContainerBox);
            ContainerReward.SetActive(container == ContainerReward);
        }

        /// <summary>
        /// Boxes while some are still to fill; the rewards of the owner once all are filled.
        /// </summary>
        private void ShowQuest(NpcQuestModel quest, bool withReward)
        {
            ShowContainer(withReward && quest.IsCompletedAll() ? ContainerReward : ContainerBox);

            for (int i = 0; i < Box.Count; i++)
            {
                bool exists = quest.Box != null && i < quest.Box.Count;
                Box[i].gameObject.SetActive(exists);
                if (exists)
                {
                    Box[i].Show(ui, questIdx, i, quest.Box[i], quest.GetHelpedSlot(questIdx, i));
                }
            }

            for (int i = 0; i < Reward.Count; i++)
            {
                bool exists = withReward && quest.Reward != null && i < quest.Reward.Count;
                Reward[i].gameObject.SetActive(exists);
                if (exists)
                {
                    Reward[i].Show(ui, questIdx, i, quest.Reward[i]);
                }
            }
        }

        private IEnumerator WaitCoroutine(NpcQuestModel quest)
        {
            int remains;
            while ((remains = (int)(quest.StartedAt - Timer.GetTimestamp())) > 0)
            {
                LabelWaitTime.text = Timer.ToString(remains);
                LabelInstantCash.text = InstantCallCash(remains).ToString();
                yield return new WaitForSeconds(1.0f);
            }

            ui.Restart(questIdx);
        }

        private int InstantCallCash(int remains)
        {
            float factor = SettingData.GetSettingValueAsFloat("NpcQuestInstCallFactor", 1.0f);
            return Calculator.TimeToCashValue(remains, true, factor);
        }

        /// <summary>
        /// Every box is filled: the rewards replace the boxes; an order with none to take is completed at once.
        /// </summary>
        public void OnComplete()
        {
            NpcQuestModel quest = helper.GetQuest(questIdx);
            if (!quest.HasReward())
            {
                OnRewardAll();
                return;
            }
            ShowQuest(quest, true);
        }

        /// <summary>
        /// The last reward is taken: the quest is completed and a new order replaces it.
        /// </summary>
        public void OnRewardAll()
        {
            ui.StartCoroutine(Request(new NpcQuestCompleteAction(User.Instance.Context, questIdx), questIdx));
        }

        public void OnInstantCall()
        {
            NpcQuestModel quest = helper.GetQuest(questIdx);
            int remains = (int)(quest.StartedAt - Timer.GetTimestamp());
            if (remains <= 0)
            {
                return;
            }

            ConfirmUI confirm = UIManager.Instance.Open<ConfirmUI>();
            if (confirm != null)
            {
                confirm.Text = L.Format("NpcQuest.InstantCall.Confirm", InstantCallCash(remains));
                confirm.okCallback = new EventDelegate(() =>
                {
                    int clientRemains = (int)(quest.StartedAt - Timer.GetTimestamp());
                    ui.StartCoroutine(Request(new NpcQuestInstantCallAction(User.Instance.Context, questIdx, clientRemains), questIdx));
                });
            }
        }

        public void OnRepair()
        {
            NpcQuestData data;
            if (!ConstData.Instance.NpcQuest.TryGetValue(questIdx + 1, out data))
            {
                return;
            }

            if ((int)User.Instance.Info.Level < data.Level)
            {
                Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", data.Level));
                return;
            }

            ConfirmUI confirm = UIManager.Instance.Open<ConfirmUI>();
            if (confirm != null)
            {
                confirm.Text = L.Format("NpcQuest.Repair.Confirm", data.Count);
                confirm.okCallback = new EventDelegate(() =>
                {
                    ui.StartCoroutine(Request(new NpcQuestRepairAction(User.Instance.Context, questIdx), -1));
                });
            }
        }

        /// <summary>
        /// Sends the action; on success the board redraws restartIdx (every slot for -1) and the
        /// farm's baskets follow.
        /// </summary>
        private IEnumerator Request(ActionBase action, int restartIdx)
        {
            UIManager.Instance.ShowIndicator();
            action.GameObject = ui.gameObject;
            ActionHelper<ResponseBase> actionHelper = new ActionHelper<ResponseBase>(action);
            yield return actionHelper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                ui.Restart(restartIdx);
                if (Farm.Farm.Instance.NpcQuestManager != null)
                {
                    Farm.Farm.Instance.NpcQuestManager.InitAll();
                }
                return true;
            }, response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });
        }
    }
}
