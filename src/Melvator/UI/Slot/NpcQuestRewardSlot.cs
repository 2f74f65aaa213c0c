/*
 * Draws one reward of an NPC quest and claims it when tapped. Show sets the icon and count,
 * choosing a scale by reward type and, for currencies, by currency kind. OnGetReward sends
 * NpcQuestGetRewardAction. On success, or when the server reports the reward as already claimed,
 * UpdateAfterGetReward refreshes the quest data, empties this slot and, once no rewards are left,
 * hands the screen to the box animation.
 */
using Melvator.Action;
using Melvator.Farm;
using Melvator.UI.Large;
using Melvator.UnityUtils;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Model;
using Melvator.Data;
using Melvator.Response;
using Melvator.GameAction.NpcQuest;

namespace Melvator.UI.Slot
{
    public class NpcQuestRewardSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelCount;

        private NpcQuestUI ui;
        int questIdx;
        int rewardIdx;
        /// <summary>
        /// Model saved by Show. OnGetReward reads its Received flag, so Show must run before the
        /// slot is tapped.
        /// </summary>
        BoxRewardInfo reward;

        public void Clear()
        {
            // Clear checks each widget for null, so it can run on a slot whose widgets are not all
            // assigned.
            if (Icon != null && Icon.gameObject != null)
            {
                Icon.gameObject.SetActive(false);
            }

            if (LabelCount != null && LabelCount.gameObject != null)
            {
                LabelCount.gameObject.SetActive(false);
            }
        }

        public void Show(NpcQuestUI ui, int questIdx, int rewardIdx, BoxRewardInfo reward)
        {
            this.ui = ui;
            this.questIdx = questIdx;
            this.rewardIdx = rewardIdx;
            this.reward = reward;

            // A claimed reward hides its icon and count, and nothing else is updated.
            Icon.gameObject.SetActive(!reward.Received);
            LabelCount.gameObject.SetActive(!reward.Received);

            if (reward.Received)
            {
                return;
            }

            switch (reward.ObjectType)
            {
                // Experience has no data id, so a fixed sprite name is used for its icon.
                case Types.ObjectType.Exp:
                    UIHelper.SetItemIcon(Icon, "clover", 1.5f);
                    break;
                case Types.ObjectType.Item:
                    UIHelper.SetItemIcon(Icon, reward.DataId, 1.12f);
                    break;
                case Types.ObjectType.Cash:
                    UIHelper.SetItemIcon(Icon, "10200000", 1.7f);
                    break;
                case Types.ObjectType.Currency:
                    // Currencies start at 1.5. Two known currency kinds override the scale, and
                    // ids missing from ConstData keep 1.5.
                    float itemScale = 1.5f;

                    if (ConstData.Instance.Currency.TryGetValue(reward.DataId, out CurrencyData currencyData))
                    {
                        if (currencyData.Type == Types.CurrencyType.MelvatorPoint)
                        {
                            itemScale = 1.3f;
                        }

                        else if (currencyData.Type == Types.CurrencyType.GameMoney)
                        {
                            itemScale = 1.7f;
                        }
                    }

                    UIHelper.SetItemIcon(Icon, reward.DataId, itemScale);
                    break;
            }

            LabelCount.text = string.Format("x{0}", reward.Count);
        }

        public void OnGetReward()
        {
            // Claiming is blocked while visiting, for a reward already claimed, before Show has
            // run, and while the quest's NPC is still moving.
            if (User.Instance.IsVisiting || reward.Received || ui == null || ui.IsNpcMoving(questIdx, "NpcQuest.Wait.Come"))
            {
                return;
            }

            // The coroutine runs on the NpcQuestUI object rather than this slot, so hiding the
            // slot does not stop a claim that is already in progress.
            ui.StartCoroutine(this.OnGetRewardCoroutine());
        }

        private IEnumerator OnGetRewardCoroutine()
        {
            var nqAction = new NpcQuestGetRewardAction(User.Instance.Context, questIdx, rewardIdx);
            nqAction.GameObject = gameObject;

            var helper = new ActionHelper<ResponseBase>(nqAction);

            yield return helper.StartCoroutine((response) =>
            {
                // Quest data is refreshed first, so the reward read below comes from the updated
                // User.Instance.NpcQuest.
                this.UpdateAfterGetReward();

                var questInfo = User.Instance.NpcQuest[questIdx];
                // Returns false when the refreshed quest no longer has a reward at this index.
                if (questInfo.Reward == null || (rewardIdx >= questInfo.Reward.Count))
                {
                    return false;
                }
                var rewardInfo = questInfo.Reward[rewardIdx];

                if (rewardInfo.ObjectType == Types.ObjectType.Item
                    && ConstData.Instance.Item.TryGetValue(rewardInfo.DataId, out ItemData data))
                {
                    // Item rewards play the drop animation from this slot toward the storage
                    // object.
                    Melvator.UI.Screen.DropItem.EarnItem(rewardInfo.DataId, gameObject, rewardInfo.Count, data.Type, false, false, ui.StorageObj);
                }

                return true;
            }, (response) =>
            {
                // 이미 받았으면 보상 정리
                if (response.Result == Types.ResultType.AlreadyCompleted)
                {
                    this.UpdateAfterGetReward();
                    return true;
                }
                return false;
            });
        }

        private void UpdateAfterGetReward()
        {
            ui.UpdateNpcQuest();
            Clear();

            var questInfo = User.Instance.NpcQuest[questIdx];
            // Once the last reward is claimed, the reward row is hidden and the box animation for
            // this quest plays.
            if (!questInfo.HasReward())
            {
                ui.HideRewardAndShowBoxAnim(questIdx);
            }

            ui.UpdateStorageLabel();
        }
    }
}
