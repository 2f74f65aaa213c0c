/*
 * Fills one row of the harvest rank reward list with a rank heading and a vertical stack of reward
 * lines, then sizes the row to fit them. Rewards are first sorted in place into a fixed display
 * order. Each one is then placed 60 units below the previous, and the final height positions the
 * divider and sets the widget height.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.UI.Slot
{
	public class HarvestRankRewardSlot : ScrollListItem
	{
        public List<UISprite> IconRanks;
        public List<UILabel> LabelRanks;
        public UILabel LabelRankNormal;
        public List<UISprite> DecoIcon;
        public List<UILabel> LabelDecoNameCount;
        public UILabel LabelCashNumber;
        public UILabel LabelGameMoneyNumber;
        public UILabel LabelMelvatorPointNumber;
        public UILabel LabelGachaTicketNumber;
        public UISprite LineDot;

        /// <summary>
        /// A RankTo equal to this value marks an open-ended rank range.
        /// </summary>
        private readonly int MAX_RANK = 99999999;
        private readonly int slotSize = 60;
        private readonly float positionY = -26f;

        public void SetSlot(HarvestRankRewardInfo data)
        {
            // A single rank from 1 to 3 shows the icon at index rank - 1 together with its label.
            // Every other case hides all icons and writes the rank into LabelRankNormal.
            if (data.RankFrom == data.RankTo && data.RankFrom <= 3)
            {
                LabelRankNormal.gameObject.SetActive(false);
                for (int i = 0; i < IconRanks.Count; i++)
                {
                    IconRanks[i].gameObject.SetActive(i + 1 == data.RankFrom);
                    if (i + 1 == data.RankFrom)
                        LabelRanks[i].text = L.Format("Event.Rank", data.RankFrom);
                }
            }
            else
            {
                for (int i = 0; i < IconRanks.Count; i++)
                {
                    IconRanks[i].gameObject.SetActive(false);
                }

                if (data.RankFrom == data.RankTo)
                {
                    LabelRankNormal.text = L.Format("Event.Rank", data.RankFrom);
                }
                else if (data.RankTo == MAX_RANK)
                {
                    // An open-ended range shows the localized start rank followed by ~; a bounded
                    // range shows from~to, with only the upper rank localized.
                    LabelRankNormal.text = string.Format("{0}~", L.Format("Event.Rank", data.RankFrom));
                }
                else
                {
                    LabelRankNormal.text = string.Format("{0}~{1}", data.RankFrom, L.Format("Event.Rank", data.RankTo));
                }
            }

            //sort reward
            data.Rewards.Sort((x, y) =>
            {
                // Display order is decorations, then cash, then ids 10100000, 10700000 and
                // 10400000, then everything else; items within a group compare equal. The sort
                // changes the caller's Rewards list in place, and because List.Sort is not stable,
                // equal items may swap places.
                if (x.Type == ObjectType.Deco && y.Type != ObjectType.Deco)
                    return -1;
                if (x.Type != ObjectType.Deco && y.Type == ObjectType.Deco)
                    return 1;
                if (x.Type == ObjectType.Deco && y.Type == ObjectType.Deco)
                    return 0;

                if (x.Type == ObjectType.Cash && y.Type != ObjectType.Cash)
                    return -1;
                if (x.Type != ObjectType.Cash && y.Type == ObjectType.Cash)
                    return 1;
                if (x.Type == ObjectType.Cash && y.Type == ObjectType.Cash)
                    return 0;

                if (x.DataId.Equals("10100000") && !y.DataId.Equals("10100000"))
                    return -1;
                if (!x.DataId.Equals("10100000") && y.DataId.Equals("10100000"))
                    return 1;
                if (x.DataId.Equals("10100000") && y.DataId.Equals("10100000"))
                    return 0;

                if (x.DataId.Equals("10700000") && !y.DataId.Equals("10700000"))
                    return -1;
                if (!x.DataId.Equals("10700000") && y.DataId.Equals("10700000"))
                    return 1;
                if (x.DataId.Equals("10700000") && y.DataId.Equals("10700000"))
                    return 0;

                if (x.DataId.Equals("10400000") && !y.DataId.Equals("10400000"))
                    return -1;
                if (!x.DataId.Equals("10400000") && y.DataId.Equals("10400000"))
                    return 1;
                if (x.DataId.Equals("10400000") && y.DataId.Equals("10400000"))
                    return 0;

                return 0;
            });

            //reward item
            int currentHeight = 6;
            // Rows start at y -26 and the running height starts at 6. Every reward adds 60 to the
            // height and moves the next row 60 lower, even one whose type no branch handles. Three
            // rewards give rows at -26, -86 and -146 and a height of 186.
            float curY = positionY;
            int decoCount = 0;
            foreach (RewardData reward in data.Rewards)
            {
                if (reward.Type == ObjectType.Deco)
                {
                    // Decorations take the next unused icon and label pair, in sorted order.
                    DecoIcon[decoCount].gameObject.SetActive(true);
                    LabelDecoNameCount[decoCount].gameObject.SetActive(true);
                    Vector3 p1 = DecoIcon[decoCount].transform.localPosition;
                    DecoIcon[decoCount].transform.localPosition = new Vector3(p1.x, curY, p1.z);
                    UIHelper.SetDecoIcon(DecoIcon[decoCount], reward.DataId, 0.55f);
                    LabelDecoNameCount[decoCount].text = string.Format("{0} x {1}", L.Facility(reward.DataId), reward.Count);
                    decoCount++;
                }
                else if (reward.Type == ObjectType.Cash)
                {
                    // Each non-decoration kind has a single fixed label, placed at the current
                    // row.
                    SetCurrency(LabelCashNumber, curY, "10200000", reward.Count);
                }
                else if (reward.DataId.Equals("10100000"))
                {
                    SetCurrency(LabelGameMoneyNumber, curY, reward.DataId, reward.Count);
                }
                else if (reward.DataId.Equals("10700000"))
                {
                    SetCurrency(LabelMelvatorPointNumber, curY, reward.DataId, reward.Count);
                }
                else if (reward.DataId.Equals("10400000"))
                {
                    SetCurrency(LabelGachaTicketNumber, curY, reward.DataId, reward.Count);
                }
                currentHeight += slotSize;
                curY -= slotSize;
            }

            // The divider sits at the bottom of the stacked rows, and the widget gets 18 extra
            // units; with three rewards the divider is at y -186 and the height is 204.
            LineDot.transform.localPosition = new Vector3(4f, -currentHeight, 0f);
            GetComponent<UIWidget>().height = currentHeight + 18;
        }

        /// <summary>
        /// Moves the label to the row's y while keeping its x and z, and shows the localized item
        /// name with the count.
        /// </summary>
        private void SetCurrency(UILabel label, float curY, string currencyId, int count)
        {
            label.gameObject.SetActive(true);
            Vector3 p1 = label.transform.localPosition;
            label.transform.localPosition = new Vector3(p1.x, curY, p1.z);
            label.text = string.Format("{0} x {1}", L.Item(currencyId), count);
        }
	}
}
