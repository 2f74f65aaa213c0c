/*
 * Lists discounted in-app products and runs their purchase. Start builds one DiscountInfo for each
 * product that has an enabled discount entry and a store product known to ProductManager, then
 * passes the count to the ScrollList, whose slots read the entries by index. Buy sets the farm's
 * reconnect and purchase-pause flags and starts the platform purchase. It then reports the
 * purchase to the server through Purchase. After the server accepts it, BuyCallback credits the
 * reward locally and closes the window. selectedIndex carries the chosen row from Buy to
 * BuyCallback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.GameAction.User;
using Melvator.Helper.SDKHelper;
using Melvator.IAP;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.UI.small;

namespace Melvator.UI.Large
{
    /// <summary>
    /// One list row holds the discount entry id, which is sent to the server on purchase. It also
    /// holds the store product id, the price text, and the reward type, id, count and discount
    /// percent shown in the slot.
    /// </summary>
    public class DiscountInfo
    {
        public int Id;
        public string ProductId;
        public string Title;
        public string PriceStr;
        public ObjectType Type;
        public string DataId;
        public int Count;
        public int Discount;
    }

    public class IOSTempUI : UIBase
    {
        public ScrollList List;

        private List<DiscountInfo> slotData;
        /// <summary>
        /// -1 means no row is selected; it is reset to -1 after the reward is credited.
        /// </summary>
        private int selectedIndex = -1;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            slotData = new List<DiscountInfo>();
            // Discount entries are loaded from JsonStore only when the cached list is null or
            // empty.
            if (ConstData.Instance.CashDiscount == null || ConstData.Instance.CashDiscount.Count <= 0)
                ConstData.Instance.CashDiscount = JsonStore.Load<CashDiscountData>();
            // Gacha and GameMoney products never appear in this list.
            List<ProductMetaData> list = ConstData.Instance.ProductMeta.FindAll(x => x.ProductType != ProductType.Gacha && x.ProductType != ProductType.GameMoney);
            ProductInfo product = null;
            int order = 1;
            foreach (ProductMetaData data in list)
            {
                CashDiscountData discountData = ConstData.Instance.CashDiscount.Find(x => x.ProductId == data.ProductId && x.Enabled);
                if (discountData == null)
                    continue;

                if (!ProductManager.Instance.Products.TryGetValue(data.ProductId, out product) || product == null)
                    continue;

                // order advances only for rows that pass both filters, so the localized titles are
                // numbered 1, 2, 3 in product-meta order.
                slotData.Add(new DiscountInfo
                {
                    Id = discountData.Id,
                    ProductId = data.ProductId,
                    Title = string.Format("{0} {1}", L.Get(discountData.TitleKey), order++),
                    PriceStr = product.PriceStr,
                    Type = discountData.Type,
                    DataId = discountData.DataId,
                    Count = discountData.Count,
                    Discount = discountData.Discount,
                });
            }

            List.Init(slotData.Count, InitSlot);
        }

        void InitSlot(ScrollListItem item, int index)
        {
            IOSTempSlot slot = item as IOSTempSlot;
            slot.Init(this, index, slotData[index]);
        }

        public void Buy(int index)
        {
            if (index >= slotData.Count || index < 0)
                return;

            selectedIndex = index;
            DiscountInfo data = slotData[index];

            // The indicator and both farm flags stay set until a success, error or alert path
            // calls UnLockRefresh.
            LockRefreshForPurchase();
            SDKHelper sdk = SDKFactory.GetSDK();
            sdk.StartProductPurchase(
                data.ProductId,
                product =>
                {
                    UnLockRefresh();
                    StartCoroutine(Purchase(data.Id, product));
                },
                error =>
                {
                    UnLockRefresh();
                    // An already-owned product is not shown as an error; its matching entry in
                    // ProductManager.Instance.RemainedProducts is sent to the server as though it
                    // had just been bought.
                    if (error.code == IabPlugin.ERROR_ALREADY_OWNED)
                    {
                        List<Product> products = ProductManager.Instance.RemainedProducts;
                        if (products != null)
                        {
                            Product product = products.Find(x => x.ProductId == data.ProductId);
                            StartCoroutine(Purchase(data.Id, product));
                        }
                    }
                    else
                    {
                        ShowAlertUI(error);
                    }
                }
            );
        }

        private IEnumerator Purchase(int id, Product product)
        {
            UIManager.Instance.ShowIndicator();
            // The server call carries the discount entry id, not the slot index.
            PurchaseProductIOSReviewAction action = new PurchaseProductIOSReviewAction(Farm.User.Instance.Context, id, product);
            ActionHelper<Response.ResponseBase> helper = new ActionHelper<Response.ResponseBase>(action, false, false);
            yield return helper.StartCoroutine(
                successResponse =>
                {
                    // The success alert also unlocks, because ShowAlertUI(string, EventDelegate)
                    // calls UnLockRefresh; BuyCallback is passed to the alert as its callback.
                    ShowAlertUI(L.Get("Recommend.Bought"), new EventDelegate(BuyCallback));
                    return true;
                },
                errorResponse =>
                {
                    UnLockRefresh();
                    return false;
                }
            );
        }

        private void BuyCallback()
        {
            // Returns early when there is no valid selection, for example when selectedIndex has
            // already been reset to -1.
            if (selectedIndex >= slotData.Count || selectedIndex < 0)
                return;

            DiscountInfo data = slotData[selectedIndex];
            // Cash rewards are credited under id 10200000 and other types under their own DataId,
            // in both cases with the entry's Count.
            string dataId = data.Type == ObjectType.Cash ? "10200000" : data.DataId;
            Farm.User.Instance.EventEarnCurrency(gameObject, dataId, data.Count);

            selectedIndex = -1;
            OnClose();
        }

        private void LockRefreshForPurchase()
        {
            UIManager.Instance.ShowIndicator();
            Farm.Farm.Instance.IsPreventReconnect = true;
            Farm.Farm.Instance.isPausedForPurchase = true;
        }

        private void UnLockRefresh()
        {
            UIManager.Instance.HideIndicator();
            Farm.Farm.Instance.IsPreventReconnect = false;
            Farm.Farm.Instance.isPausedForPurchase = false;
        }

        private void ShowAlertUI(SDKHelper.Error error)
        {
            // A user cancel gets its own message; any other error code is put into the failure
            // text.
            string message = error.code == IabPlugin.ERROR_USER_CANCELLED ? L.Get("IAP.Cancelled") : L.Format("IAP.Failed", error.code);
            ShowAlertUI(message, null);
        }

        private void ShowAlertUI(string message, EventDelegate callback)
        {
            UnLockRefresh();
            AlertUI ui = UIManager.Instance.Open<AlertUI>();
            if (ui != null)
            {
                ui.Show(message, callback);
            }
        }
    }
}
