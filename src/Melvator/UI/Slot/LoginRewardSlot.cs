/*
 * Fills one login reward slot, either in the seven-day weekly row through Init or in the monthly
 * calendar through InitMonthlyReward. Both read the signed-in user's progress from User.Instance
 * and compare it with the slot's day to choose between three looks: already collected (check icon,
 * faded), current day (background highlight) and upcoming. The icon comes from
 * UIHelper.SetItemIcon, with a scale picked per reward id or type so different icons fit the same
 * frame. Each method only switches objects on where its branches say so, so the caller should
 * configure a slot once per display.
 */
using Melvator.Farm;
using Melvator.Types;
using System;
using UnityEngine;
using Melvator.Data;

namespace Melvator.UI.Slot
{
    public class LoginRewardSlot : MonoBehaviour
    {
        public GameObject Container;

        public UILabel LabelDay;
        public UISprite Item;
        public UILabel LabelName;
        public UILabel LabelCount;
        public GameObject BgEffect;
        public GameObject ItemEffect;
        public GameObject IconGet;
        public TweenScale IconTween;
        public UISprite Bg;

        /// <summary>
        /// Zero-based position of this slot in the weekly row, compared with the user's current
        /// reward day in Init.
        /// </summary>
        int slotIdx;

        public virtual void Init(int index, LoginRewardData data, bool disableEffect)
        {
            slotIdx = index;

            var user = User.Instance;

            // Maps the user's one-based reward day onto the seven slots. For example,
            // LoginRewardDay 9 gives (9 - 1) % 7 = 1, so slot 1 is today and slot 0 is past. A day
            // of 0 gives -1 under C#'s remainder rules, so no slot counts as past or current.
            var drawableDay = (user.LoginRewardDay - 1) % 7;

            LabelDay.text = L.Format("LoginReward.Day", index + 1);

            // Cash rewards carry no usable RewardId, so a fixed item id supplies their icon
            // instead.
            var itemId = data.RewardType == ObjectType.Cash ? "10200000" : data.RewardId;
            var itemScale = 1.0f;

            // A few specific ids get a larger icon scale, and every other id keeps 1.0.
            if (itemId.Equals("10400000"))
            {
                itemScale = 1.5f;
            }
            else if (itemId.Equals("10200000") || itemId.Equals("10100000"))
            {
                itemScale = 1.1f;
            }
            
            UIHelper.SetItemIcon(Item, itemId, itemScale);

            // Facilities and items have separate localisation tables, so the reward type decides
            // which lookup supplies the name.
            var itemName = data.RewardType == ObjectType.Facility ? L.Facility(itemId) : L.Item(itemId);

            LabelName.text = itemName;

            LabelCount.text = string.Format("x {0}", L.Format("GiftBoxCount", data.RewardCount));

            // Past slots always show the collected mark. Today's slot shows it only once the user
            // already holds today's reward.
            IconGet.SetActive(slotIdx < drawableDay || (user.HasLoginReward && slotIdx == drawableDay));

            // Past days are faded to 30% opacity, and their day label outline is tinted to match.
            if (slotIdx < drawableDay)
            {
                Container.GetComponent<UIWidget>().alpha = 0.3f;

                LabelDay.effectColor = new Color32(212, 176, 170, 255);
            }
            
            // ItemEffect is optional on the prefab. When present, it is switched on for today's
            // slot only.
            if (ItemEffect != null)
            {
                if(slotIdx == drawableDay) ItemEffect.SetActive(true);
            } 

            BgEffect.SetActive(!disableEffect && slotIdx == drawableDay);
        }

        public void InitMonthlyReward(LoginMonthlyRewardData data, bool isLast, bool disableEffect)
        {
            // A null entry returns at once and leaves whatever the slot showed before.
            if (data == null) return;

            LabelDay.text = data.Day.ToString();
            LabelCount.text = string.Format("x {0}", L.Format("GiftBoxCount", data.RewardCount));

            switch (data.RewardType)
            {
                case ObjectType.Item:
                    UIHelper.SetItemIcon(Item, data.RewardId, 0.7f);
                    break;
                case ObjectType.Cash:
                    UIHelper.SetItemIcon(Item, "10200000", 1f);
                    break;
                case ObjectType.Currency:
                    // This itemScale is declared under the Currency case but shares the whole
                    // switch scope, so the Various branch reuses it. Each Various path assigns it
                    // before the icon call.
                    float itemScale = 1.0f;
                    if (data.RewardId == "10700000")
                    {
                        itemScale = 0.7f;
                    }
                    else if (data.RewardId == "10400000")
                    {
                        itemScale = 1.2f;
                    }
                    UIHelper.SetItemIcon(Item, data.RewardId, itemScale);
                    break;
                case ObjectType.Various:
                    VariousItemTypeData shop;

                    // A Various id missing from ConstData sets no icon, so the sprite keeps its
                    // previous image.
                    if (ConstData.Instance.VariousType.TryGetValue(data.RewardId, out shop))
                    {
                        switch (shop.SubType)
                        {
                            case SubType.RandomBox_Normal:
                                itemScale = 1.0f;
                                break;
                            case SubType.RandomBox_Green:
                                itemScale = 0.55f;
                                break;
                            case SubType.RandomBox_WhiteDay:
                                itemScale = 0.50f;
                                break;
                            case SubType.RandomBox_Premium:
                                itemScale = 0.80f;
                                break;
                            default:
                                itemScale = 1f;
                                break;
                        }

                        UIHelper.SetItemIcon(Item, data.RewardId, itemScale);
                    }
                    break;
            }

            if(ItemEffect != null)
            {
                // Every seventh day, and the final day of the calendar, gets the extra item
                // effect.
                ItemEffect.SetActive(data.Day % 7 == 0 || isLast);
            }

            // With LoginMonthlyRewardCount at 5, days 1 to 4 count as collected and day 5 gets the
            // highlight, unless disableEffect is set.
            var alreadyGet = User.Instance.LoginMonthlyRewardCount > data.Day;

            IconGet.SetActive(alreadyGet);

            BgEffect.SetActive(!disableEffect && User.Instance.LoginMonthlyRewardCount == data.Day);

            if (alreadyGet)
            {
                Item.alpha = 0.3f;
                LabelCount.alpha = 0.3f;
            }
        }
    }
}
