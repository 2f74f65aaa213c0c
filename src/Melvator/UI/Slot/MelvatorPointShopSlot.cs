/*
 * Shows one creature-point item with its icon, the amount the user holds, its cash price and
 * whether the user's level unlocks it. It buys one unit through the resource purchase popup.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.small;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class MelvatorPointShopSlot : MonoBehaviour
    {
        // ----------------------------------
        // public Prefab Field
        // ----------------------------------
        public UISprite Icon = null;
        public UILabel LabelCount = null;
        public GameObject Open = null;
        public UILabel LabelCash = null;
        public UILabel LabelUnlockLevel = null;

        // ----------------------------------
        // private Prefab Field
        // ----------------------------------
        private string dataId = null;

        // ----------------------------------
        // public Logic
        // ----------------------------------
        public void Init(string dataId, int unlockLevel, int cashAmount)
        {
            this.dataId = dataId;

            UIHelper.SetItemIcon(Icon, dataId, 1.5f);
            LabelCount.text = User.Instance.GetCurrency(dataId).ToString();

            // Unlocked at or above the level; e.g. level 14 against 15 dims the icon to 0.3 alpha,
            // hides Open and shows the needed-level label.
            bool isOpen = User.Instance.Info.Level >= unlockLevel;
            Icon.alpha = isOpen ? 1f : 0.3f;
            Open.SetActive(isOpen);

            LabelCash.text = cashAmount.ToString();

            LabelUnlockLevel.gameObject.SetActive(!isOpen);
            LabelUnlockLevel.text = L.Format("Need.Level", unlockLevel);
        }

        public void OnBuy()
        {
            BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
            if (ui != null)
            {
                ui.Show(dataId, 1, "MelvatorPointShop");
                ui.SetInfo(SuccessCallback);
            }
        }

        /// <summary>
        /// After a purchase, adds one unit through EventEarnCurrency with this object as source,
        /// then rereads the held amount for the label.
        /// </summary>
        private void SuccessCallback()
        {
            User.Instance.EventEarnCurrency(this.gameObject, dataId, 1, true);
            LabelCount.text = User.Instance.GetCurrency(dataId).ToString();
        }
    }
}
