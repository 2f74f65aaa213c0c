/*
 * Start reads User.Instance.CashDiscount once, closes when there is none, fills the labels and
 * runs a countdown that closes the popup when time runs out. OnBuy reads the discount again. After
 * a successful store purchase it clears the discount and shows an alert whose confirmation closes
 * the popup.
 */
using System.Collections;
using UnityEngine;

using Melvator.Farm;
using Melvator.IAP;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// The popup of the user's cash discount: the discounted product, its store price and the time
    /// left, bought through the store like the cash shop's products.
    /// </summary>
    public class CashDiscountUI : UIBase
    {
        public UISprite Icon;
        public UILabel LabelDiscountTitle;
        public UILabel LabelNameCount;
        public UILabel LabelPrice;
        public UILabel LabelRemaining;

        void Start()
        {
            CashDiscountInfo info = User.Instance.CashDiscount;
            if (info == null)
            {
                OnClose();
                return;
            }

            // For the Cash type, the icon and name use a fixed item id instead of info.DataId.
            string itemId = info.Type == ObjectType.Cash ? "10200000" : info.DataId;
            UIHelper.SetItemIcon(Icon, itemId, 1.3f);
            LabelDiscountTitle.text = string.Format("{0}% {1}", info.Discount, L.Get(info.TitleKey));
            LabelNameCount.text = string.Format("{0} x{1}", L.Item(itemId), info.Count);
            LabelPrice.text = ProductManager.Instance.GetPriceStr(info.ProductId);
            StartCoroutine(CountDown(info));
        }

        IEnumerator CountDown(CashDiscountInfo info)
        {
            // Remaining is read again each second. If it is already zero, the popup closes without
            // showing a time.
            while (info.Remaining > 0)
            {
                LabelRemaining.text = Timer.ToString(info.Remaining);
                yield return new WaitForSeconds(1f);
            }
            OnClose();
        }

        public void OnBuy()
        {
            CashDiscountInfo info = User.Instance.CashDiscount;
            // No purchase on the China build, without a discount, or after it has run out.
            if (SystemOption.IsChinaBuild || info == null || info.Remaining <= 0)
                return;

            PurchaseUIUtils.TryPurchase(this, info.ProductId, (ResponseBase successResponse) =>
            {
                // The discount is cleared on success, so a later OnBuy stops at the null check.
                User.Instance.CashDiscount = null;
                PurchaseUIUtils.ShowAlertUI(L.Get("Purchase.Complete"), new EventDelegate(OnClose));
            }, null);
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
