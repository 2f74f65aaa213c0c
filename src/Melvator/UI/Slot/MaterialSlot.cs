/*
 * Shows one crafting material with its icon and have/need count. When the player is short, it also
 * shows the premium-currency price of the missing amount, and cashPrice keeps that price for
 * callers. When the player has enough, an ok mark replaces the buy button.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;

namespace Melvator.UI.Slot
{
    public class MaterialSlot : MonoBehaviour
    {
        public UISprite bg;
        public UISprite icon;
        public UILabel labelCount;
        public GameObject ok;
        public GameObject buy;
        public UIButton btnBuy;
        public UILabel labelCash;

        public int cashPrice;

        public void Init(string itemId, int current, int need, bool isMaxLevel = false)
        {
            UIHelper.SetItemIcon(icon, itemId, 1f);

            // For an item id missing from ConstData, only the icon and the ok/buy toggles are
            // updated. The count label and the price keep their old values.
            if (ConstData.Instance.Item.ContainsKey(itemId))
            {
                if (isMaxLevel)
                {
                    // At max level there is no requirement: the slot shows the current count over
                    // a dash and hides both ok and buy.
                    labelCount.text = string.Format("[50BB2FFF]{0}[59382BFF]/-", current);
                    ok.SetActive(false);
                    buy.SetActive(false);
                    return;
                }
                else if (current < need)
                {
                    // A shortfall fades the background and the icon and shows the current count in
                    // red.
                    bg.color = new Color32(255, 255, 255, 102);
                    icon.color = new Color32(255, 255, 255, 255 / 2);
                    labelCount.text = string.Format("[FD0000FF]{0}[59382BFF]/{1}", current, need);
                }
                else
                {
                    bg.color = new Color32(255, 255, 255, 255);
                    icon.color = new Color32(255, 255, 255, 255);
                    labelCount.text = string.Format("[50BB2FFF]{0}[59382BFF]/{1}", current, need);
                }

                var item = ConstData.Instance.Item[itemId];
                // Price is unit cash times the missing amount. With InstantCash 3, need 10 and
                // current 4, the price is 3 × 6 = 18. The buy button only shows while current is
                // below need.
                cashPrice = item.InstantCash * (need - current);
                labelCash.text = cashPrice.ToString();
            }

            ok.SetActive(current >= need);
            buy.SetActive(current < need);
        }
    }
}
