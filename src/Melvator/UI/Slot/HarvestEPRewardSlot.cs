/*
 * Displays one EP milestone reward for either the harvest or the cooperative event. Each SetSlot
 * overload copies the reward fields from its data row. It marks the reward completed when that
 * event's current EP has reached NeedEP. Both overloads then call ShowData, which picks the icon
 * and scale by reward type and writes the name with count and the EP requirement. A completed slot
 * shows the check mark and is dimmed.
 */
using UnityEngine;

using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 수확 및 협동 이벤트 EP 보상 슬롯.
    /// </summary>
    public class HarvestEPRewardSlot : ScrollListItem
    {
        public UILabel      LabelEP;
        public UISprite     ItemIcon;
        public UILabel      LabelNameCount;
        public GameObject   CheckIcon;
        public UIWidget     widget;
        public GameObject   LineDot;

        /// <summary>
        /// Copied from either data row type, so ShowData works the same for both overloads.
        /// </summary>
        private ObjectType  rewardType;
        private string      rewardId;
        private int         rewardCount;
        private int         needEP;
        private bool        isCompleted;

        /// <summary>
        /// 수확 이벤트 보상 데이터로 슬롯을 초기화.
        /// </summary>
        /// <param name="data"></param>
        public void SetSlot(HarvestEPRewardData data)
        {
            this.rewardType  = data.RewardType;
            this.rewardId    = data.RewardId;
            this.rewardCount = data.RewardCount;
            this.needEP      = data.NeedEP;
            // Completion compares against the harvest event's EP, and reaching the goal exactly
            // counts. Example: 300 EP with NeedEP 300 is completed.
            this.isCompleted = (User.Instance.CurrentHarvest.EP >= this.needEP);

            this.ShowData();
        }

        /// <summary>
        /// 협동 이벤트 보상 데이터로 슬롯을 초기화.
        /// </summary>
        /// <param name="data"></param>
        public void SetSlot(CoworkRewardData data)
        {
            this.rewardType  = data.RewardType;
            this.rewardId    = data.RewardId;
            this.rewardCount = data.RewardCount;
            this.needEP      = data.NeedEP;
            // Same rule, measured against the cooperative event's EP instead.
            this.isCompleted = (User.Instance.CurrentCowork.EP >= this.needEP);

            this.ShowData();
        }

        private void ShowData()
        {
            // Reward types not listed leave ItemIcon unchanged, but the name and EP labels below
            // are still written.
            switch (this.rewardType)
            {
                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(this.ItemIcon, this.rewardId, 0.6f, false, false);
                    break;

                case ObjectType.Item:
                    UIHelper.SetItemIcon(this.ItemIcon, this.rewardId, 0.65f, false);
                    break;

                case ObjectType.Currency:
                {
                    // Currency icons default to scale 0.8, and two specific ids get their own
                    // scales.
                    float resScale = 0.8f;

                    if (this.rewardId.Equals("10400000"))
                    {
                        resScale = 1.0f;
                    }
                    else if (this.rewardId.Equals("10700000"))
                    {
                        resScale = 0.5f;
                    }

                    UIHelper.SetItemIcon(this.ItemIcon, this.rewardId, resScale, false);
                    break;
                }

                case ObjectType.Cash:
                {
                    // 현금은 하드코딩 한다.
                    this.rewardId = "10200000";

                    // The field itself is overwritten, so the name lookup below also uses the
                    // fixed id rather than the data row's RewardId.
                    UIHelper.SetItemIcon(this.ItemIcon, this.rewardId, 0.8f, false);
                    break;
                }

                case ObjectType.Various:
                {
                    // Each random box sub type gets its own icon scale. An id missing from
                    // VariousType, or any other sub type, keeps 1.0.
                    float itemScale = 1.0f;

                    VariousItemTypeData data = null;
                    if (ConstData.Instance.VariousType.TryGetValue(this.rewardId, out data))
                    {
                        switch (data.SubType)
                        {
                            case SubType.RandomBox_Normal:
                                itemScale = 1.0f;
                                break;

                            case SubType.RandomBox_Green:
                                itemScale = 0.55f;
                                break;

                            case SubType.RandomBox_WhiteDay:
                                itemScale = 0.5f;
                                break;

                            case SubType.RandomBox_Premium:
                                itemScale = 0.8f;
                                break;

                            default:
                                itemScale = 1.0f;
                                break;
                        }
                    }

                    UIHelper.SetItemIcon(this.ItemIcon, this.rewardId, itemScale, false);
                    break;
                }
            }

            // Facilities take their name from the facility text and all other types from the item
            // text. Example: a reward count of 5 reads as the name followed by x 5.
            string itemName = (this.rewardType == ObjectType.Facility) ? L.Facility(this.rewardId) : L.Item(this.rewardId);

            this.LabelNameCount.text = string.Format("{0} x {1}", itemName, this.rewardCount);

            // NeedEP is formatted by StringHelper.Numbering before it goes into the localized EP
            // text.
            this.LabelEP.text = L.Format("Harvest.Reward.EPDesc", StringHelper.Numbering(this.needEP));

            this.CheckIcon.SetActive(this.isCompleted);

            // widget is optional; without it a completed slot is marked only by the check icon.
            if (this.widget != null)
            {
                // 완료 보상이면 알파 0.35로 처리한다.
                this.widget.alpha = this.isCompleted ? 0.35f : 1; 
            }
        }
    }
}
