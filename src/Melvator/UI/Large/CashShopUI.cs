/*
 * Opens the cash shop screen and fills its slots from the CashShop table in ConstData, with prices
 * from the IAP product manager. OpenCashShop is the entry point. It shows an alert instead when
 * purchases are closed, and it opens the CashShopEventUI subclass while a CashShop event runs. A
 * slot click starts a purchase through PurchaseUIUtils. On success the code credits analytics,
 * refreshes the balance label and calls the virtual OnPurchaseSuccess, which subclasses can
 * override.
 */
using Melvator.Data;
using UnityEngine;
using IgaworksUnity;
using Melvator.UI.Slot;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.Farm;

namespace Melvator.UI.Large
{
	public class CashShopUI : UIBase
	{
		public UILabel labelCashCount;

		#region event
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
		#endregion

		/// <summary>
		/// Returns null when purchases are closed or UIManager could not open the screen, so
		/// callers must check the result. The callback goes to whichever window is opened, the
		/// alert or the shop.
		/// </summary>
		public static CashShopUI OpenCashShop(UIManager.UICloseCallback callback = null, string label = null)
		{
			if (SystemOption.IsPurchaseClosed)
			{
				AlertUI alert = UIManager.Instance.Open<AlertUI>(callback);
				if (alert != null) {
					alert.Show(L.Get("BuyCashBlockedMsg"));
				}
				return null;
			}

			// Records a lack-of-cash analytics event with the caller's label on every open that
			// gets past the purchase check.
			Melvator.Analytics.Logger.CashUsage.Lack(label);

			CashShopUI ui;
			if (Farm.User.Instance.EventState.IsOpenEvent(Types.EventType.CashShop))
				ui = UIManager.Instance.Open<CashShopEventUI>(callback);
			else
				ui = UIManager.Instance.Open<CashShopUI>(callback);

			if (ui != null) {
				ui.ShowCashShop();
			}
			return ui;
		}

		/// <summary>
		/// Does nothing if the shop object is inactive. A later call must refill the balance label
		/// and slots.
		/// </summary>
		protected virtual void ShowCashShop()
		{
			if (!gameObject.activeSelf)
			{
				return;
			}

			UpdateCash();
			InitSlot();
		}

		#region ui
		public void UpdateCash()
		{
			if (null != labelCashCount)
		    {
		        labelCashCount.text = Farm.User.Instance.Info.Cash.ToString();
		    }
		}

		/// <summary>
		/// Pairs table entries with child slots in order. It skips null entries and stops when
		/// slots run out, so extra table rows are not shown.
		/// </summary>
		public void InitSlot()
		{
			CashShopSlot[] slots = GetComponentsInChildren<CashShopSlot>();

			int i = 0;
			foreach(var item in Melvator.Data.ConstData.Instance.CashShop)
			{
				CashShopData data = item.Value;
				if (data == null)
					continue;

				if (i >= slots.Length)
					break;

				CashShopSlot slot = slots[i];
				if (slot == null)
					break;

				slot.productId = data.ProductId;
				// index gets i before the increment, so InitSlotEvent receives the next value: the
				// first slot has index 0 but is checked as event 1.
				slot.index = i++;
				slot.labelPrice.text = IAP.ProductManager.Instance.GetPriceStr(data.ProductId);
				slot.labelCount.text = string.Format("{0}", data.Cash);
				slot.labelBonus.gameObject.SetActive(data.BonusCash > 0);
				if(data.BonusCash > 0) {
					slot.labelBonus.text = string.Format("+{0}", data.BonusCash);
				}
				// The amount credited to analytics includes the bonus, e.g. 100 cash plus 10 bonus
				// gives 110.
				slot.amount = data.Cash + data.BonusCash;

				InitSlotEvent(slot, data, i);
			}

		}

		protected virtual void InitSlotEvent(CashShopSlot slot, CashShopData item, int index)
		{
			bool evnet = Farm.User.Instance.EventState.IsOpenEvent(Types.EventType.CashEvent, index);
			if (slot.EventIcon != null)
				slot.EventIcon.SetActive(evnet);
		}
		#endregion

		/// <summary>
		/// Clicks are ignored in the China build and for objects without a CashShopSlot.
		/// </summary>
		public void OnSlotClick(GameObject go)
		{
			if(SystemOption.IsChinaBuild) {
				return;
			}
			if(go == null) {
				return;
			}
			CashShopSlot cashShopSlot = go.GetComponent<CashShopSlot>();
			if (cashShopSlot == null) {
				return;
			}
			// The failure callback is null, so only success is handled here. The balance label is
			// refreshed before the subclass hook runs.
			IAP.PurchaseUIUtils.TryPurchase(this, cashShopSlot.productId, (ResponseBase successResponse) => {
                Farm.User.Instance.EventEarnCurrency(cashShopSlot.gameObject, "10200000", cashShopSlot.amount, true);
				UpdateCash();
				IgaworksUnityWrapper.Adbrix.buy(cashShopSlot.productId);
				OnPurchaseSuccess(successResponse, cashShopSlot);
			}, null);
		}

		protected virtual void OnPurchaseSuccess(ResponseBase successResponse, CashShopSlot slot) {
			IAP.PurchaseUIUtils.ShowAlertUI(L.Get("Purchase.Complete"), new EventDelegate(() => {
				IAP.PurchaseUIUtils.ShowConfirmLoginUI(new EventDelegate.Callback(OnClose));
			}));
        }
    }
}
