/*
 * Lays out one row of the group reward tab from a list of rewards that share a reward type and EP
 * goal. The title comes from a localization key built from the reward type. AfterGlobal rewards
 * pass a percentage of the global EP goal to it, and other types pass 100. Each reward goes on its
 * own 60-unit line, moving down from -26. Facilities and items fill the next free deco icon and
 * label, random boxes use the single random box label and icon, and each currency has a fixed
 * label. The widget height and connector dot position are then set from the number of lines used.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Types;
using Melvator.Farm;

namespace Melvator.UI.Slot
{
    public class CoworkGlobalRewardSlot : ScrollListItem
    {
        public UILabel            LabelTitle;
        public GameObject         CheckIcon;

        public List<UISprite>     DecoIcon;
        public List<UILabel>      LabelDecoNameCount;

        public UILabel            LabelCashNumber;
        public UILabel            LabelGameMoneyNumber;
        public UILabel            LabelMelvatorPointNumber;
        public UILabel            LabelGachaTicketNumber;
        public UILabel            LabelRandomBoxNumber;

        public UISprite           IconRandomBox;

        public UISprite           LineDot;

        /// <summary>
        /// Vertical spacing of one reward line, used both to place labels and to size the slot.
        /// </summary>
        private readonly int      slotSize    = 60;
        /// <summary>
        /// Y position of the first reward line.
        /// </summary>
        private readonly float    positionY   = -26.0f;

        public void SetSlot(List<CoworkRewardData> data)
        {
            // A null or empty group leaves the slot exactly as the prefab laid it out.
            if (data == null || data.Count <= 0)
            {
                return;
            }

            // The key is Cowork.Reward. followed by the enum name, for example
            // Cowork.Reward.Global.
            string title = string.Format("Cowork.Reward.{0}", data[0].EventRewardType.ToString());

            int rate = 100;
            if (data[0].EventRewardType == CoworkRewardType.AfterGlobal)
            {
                CoworkSettingData setting;
                if (EventConstData.Instance.CoworkSetting.TryGetValue(data[0].EventId, out setting))
                {
                    // Percentage of the global EP goal that this tier needs, truncated. Example:
                    // NeedEP 150000 with AchieveGlobalEP 100000 gives 150. Without settings for
                    // the event the title gets 0.
                    rate = (int)(((float)data[0].NeedEP / (float)setting.AchieveGlobalEP) * 100);
                }
                else
                {
                    rate = 0;
                }
            }

            this.LabelTitle.text = L.Format(title, rate);

            // Starts at 6 and grows by slotSize per reward line. It becomes the dot's depth and,
            // plus 18, the widget height. Example: three rewards give 186, so the dot sits at y
            // -186 and the height is 204.
            int progress     = 6;

            const string GAMEMONEY_ID = "10100000";
            const string MELVATOR_POINT_ID = "10700000";
            const string GACHA_TICKET_ID = "10400000";
            
            float curY          = this.positionY;
            int deco            = 0;

            for (int i = 0; i < data.Count; i++)
            {
                // Only Global rewards can show as received, checked by id against HasUniqueReward.
                // Received rewards are drawn at alpha 0.35.
                bool isDone = data[i].EventRewardType == CoworkRewardType.Global 
                            && User.Instance.CurrentCowork.HasUniqueReward.Contains(data[i].Id);
                float alpha = isDone ? 0.35f : 1.0f;
                
                this.CheckIcon.SetActive(isDone);
                this.LabelTitle.alpha = alpha;

                switch (data[i].RewardType)
                {
                    case ObjectType.Facility:
                    case ObjectType.Item:
                    {
                        // Rewards beyond the number of DecoIcon entries are skipped. The continue
                        // also skips the line advance at the end of the loop, so the next reward
                        // takes the same Y position.
                        if (deco >= this.DecoIcon.Count)
                        {
                            continue;
                        }

                        this.DecoIcon[deco].gameObject.SetActive(true);
                        this.LabelDecoNameCount[deco].gameObject.SetActive(true);

                        // Keeps the prefab's x and z and moves only y to the current line.
                        Vector3 posDeco = this.DecoIcon[deco].transform.localPosition;
                        this.DecoIcon[deco].transform.localPosition = new Vector3(posDeco.x, curY, posDeco.z);

                        if (data[i].RewardType == ObjectType.Facility)
                        {
                            UIHelper.SetDecoIcon(this.DecoIcon[deco], data[i].RewardId,
                                                 0.55f, false, false);

                            this.LabelDecoNameCount[deco].text = string.Format("{0} x {1}",
                                L.Facility(data[i].RewardId), data[i].RewardCount);
                        }
                        else
						{
                            UIHelper.SetItemIcon(this.DecoIcon[deco], data[i].RewardId,
                            0.6f, false);

                            this.LabelDecoNameCount[deco].text = string.Format("{0} x {1}",
                                L.Item(data[i].RewardId), data[i].RewardCount);
                        }

                        this.DecoIcon[deco].alpha = alpha;
                        this.LabelDecoNameCount[deco].alpha = alpha;

                        deco++;
                        break;
                    }

                    case ObjectType.Various:
                    {
                        // There is one random box label and icon, so a second Various reward in
                        // the group writes over the same widgets.
                        this.LabelRandomBoxNumber.gameObject.SetActive(true);

                        Vector3 posBox = this.LabelRandomBoxNumber.transform.localPosition;
                        this.LabelRandomBoxNumber.transform.localPosition = new Vector3(posBox.x, curY, posBox.z);

                        this.LabelRandomBoxNumber.text = string.Format("{0} x {1}",
                            L.Item(data[i].RewardId), data[i].RewardCount);

                        this.LabelRandomBoxNumber.alpha = alpha;

                        float itemScale = 1.0f;

                        VariousItemTypeData subType = null;
                        if (ConstData.Instance.VariousType.TryGetValue(data[i].RewardId, out subType))
                        {
                            switch (subType.SubType)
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

                        UIHelper.SetItemIcon(this.IconRandomBox, data[i].RewardId, itemScale, false);
                        break;
                    }

                    case ObjectType.Cash:
                        // Cash uses a fixed id for its name lookup rather than the reward's own
                        // RewardId.
                        this.SetCurrency(this.LabelCashNumber, curY, "10200000", data[i].RewardCount, alpha);
                        break;

                    // Remaining types are matched by id. An id other than the three constants
                    // draws nothing but still advances a line.
                    default:
                        if (data[i].RewardId.Equals(GAMEMONEY_ID))
                        {
                            this.SetCurrency(this.LabelGameMoneyNumber, curY, data[i].RewardId, data[i].RewardCount, alpha);
                        }
                        else if (data[i].RewardId.Equals(MELVATOR_POINT_ID))
                        {
                            this.SetCurrency(this.LabelMelvatorPointNumber, curY, data[i].RewardId, data[i].RewardCount, alpha);
                        }
                        else if (data[i].RewardId.Equals(GACHA_TICKET_ID))
                        {
                            this.SetCurrency(this.LabelGachaTicketNumber, curY, data[i].RewardId, data[i].RewardCount, alpha);
                        }
                        break;
                }

                progress += this.slotSize;
                curY -= this.slotSize;
            }

            // Places the connector dot at the bottom of the last reward line.
            this.LineDot.transform.localPosition = new Vector3(4, -progress, 0);
            // Slot height grows with the reward count so the parent table can stack rows without
            // overlap.
            this.GetComponent<UIWidget>().height = progress + 18;
        }

        /// <summary>
        /// Shows a fixed currency label on the current line, with its localized name, the count and
        /// the given alpha.
        /// </summary>
        private void SetCurrency(UILabel label, float curY, string currencyId, int count, float alpha)
        {
            label.gameObject.SetActive(true);
            
            Vector3 pos = label.transform.localPosition;
            label.transform.localPosition = new Vector3(pos.x, curY, pos.z);
            
            label.text  = string.Format("{0} x {1}", L.Item(currencyId), count);
            label.alpha = alpha;
        }
    }
}
