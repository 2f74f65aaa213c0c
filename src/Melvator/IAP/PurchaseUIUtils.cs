/*
 * Runs an in-app purchase from the store dialog through to server confirmation, and shows the
 * dialogs around it. TryPurchase locks refresh and reconnection and asks the SDK to buy. The
 * Purchase coroutine then reports the product to the server, with its currency and price from
 * ProductManager. It consumes the product in IabPlugin only once the server accepts it or answers
 * AlreadyCompleted. The alert and reward dialogs hide the indicator and hand UnLockRefresh to
 * UIManager.Open, and FormatPrice builds a display price from an amount and a currency code.
 */
using Facebook.Unity;
using Melvator.Analytics;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Helper.SDKHelper;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Melvator.IAP
{
    public static class PurchaseUIUtils
    {
        public static string FormatPrice(decimal amount, string priceStr, string currencyCode)
        {
            CultureInfo culture = null;

            // Picks the first specific culture whose region currency matches currencyCode,
            // ignoring case; with no match, culture stays null.
            culture = CultureInfo
                        .GetCultures(CultureTypes.SpecificCultures)
                        .Select(c => new
                        {
                            c,
                            r = new RegionInfo(c.LCID),
                        })
                        .Where(a => a.r != null && a.r.ISOCurrencySymbol.ToUpper() == currencyCode.ToUpper())
                        .Select(a => a.c)
                        .FirstOrDefault();

            if (culture != null)
            {
                string formatString = "{0:C}";

                // The culture's own symbol is blanked so "{0:C}" yields only the number in that
                // culture's grouping and decimals, and the saved symbol goes in front with a
                // space; for en-US, 4.99 becomes "$ 4.99".
                string curSymbolOld = culture.NumberFormat.CurrencySymbol;
                culture.NumberFormat.CurrencySymbol = string.Empty;
                return string.Format(culture, curSymbolOld + " " + formatString, amount);
            }
            else
            {
                // The prefix is whatever StringHelper.RemovePriceNumber leaves of the store's
                // price text, trimmed; the amount uses the current culture with at most two
                // decimals, so 1234.5 gives "1,234.5" where commas group thousands.
                string prefix = StringHelper.RemovePriceNumber(priceStr).Trim();
                return string.Format("{0} {1:#,##0.##}", prefix, amount);
            }
        }

        /// <summary>
        /// Hides the indicator before opening and passes UnLockRefresh to Open; a null dialog is
        /// returned as is.
        /// </summary>
        public static AlertUI ShowAlertUI(string message)
        {
            UIManager.Instance.HideIndicator();
            AlertUI alert = UIManager.Instance.Open<AlertUI>(UnLockRefresh);
            if (alert != null)
            {
                alert.Show(message);
            }
            return alert;
        }

        public static AlertUI ShowAlertUI(string message, EventDelegate callback)
        {
            UIManager.Instance.HideIndicator();
            AlertUI alert = UIManager.Instance.Open<AlertUI>(UnLockRefresh);
            if (alert != null)
            {
                alert.Show(message, callback);
            }
            return alert;
        }

        /// <summary>
        /// Acts only for the GLOBAL SDK type and only when neither Google nor Facebook is logged
        /// in; it then opens the link warning in normal, non-quit mode.
        /// </summary>
        public static void ShowConfirmLoginUI(EventDelegate.Callback callback)
        {
            if (Struct.SDKTypeUtil.GetSdkType() != SDKType.GLOBAL)
                return;

            // 로그인이 되어있으면 넘어감
            if (Social.SocialPlugin.GetInstance(SocialType.GOOGLE).IsLoggedIn() || Social.SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn())
                return;

            var ui = UIManager.Instance.Open<WarningPlatformLinkUI>();
            if (ui != null)
                ui.Init(L.Get("GuestWarning.Title"), L.Get("GuestWarning.Text.1"), false);
        }

        public static AlertUI ShowAlertUI(Melvator.Helper.SDKHelper.SDKHelper.Error error)
        {
            // A user cancel gets its own message; every other code is shown inside the failure
            // text.
            string message = (error.code == IabPlugin.ERROR_USER_CANCELLED) ? L.Get("IAP.Cancelled") : L.Format("IAP.Failed", error.code);
            return ShowAlertUI(message);
        }

        public static RewardReceiveUI ShowRewardReceiveUI(DataInfo dataInfo, string titleKey, string textKey)
        {
            UIManager.Instance.HideIndicator();

            RewardReceiveUI rewardReceiveUI = UIManager.Instance.Open<RewardReceiveUI>(UnLockRefresh);
            if (rewardReceiveUI != null)
            {
                rewardReceiveUI.Show(new List<DataInfo>() { dataInfo }, titleKey, textKey);
            }

            return rewardReceiveUI;
        }

        /// <summary>
        /// Shows the indicator and sets both farm flags that hold off reconnecting and mark the
        /// game as paused for a purchase; UnLockRefresh clears the same two flags.
        /// </summary>
        public static void LockRefreshForPurchase()
        {
            UIManager.Instance.ShowIndicator();
            Melvator.Farm.Farm.Instance.IsPreventReconnect = true;
            Melvator.Farm.Farm.Instance.isPausedForPurchase = true;
        }

        public static void UnLockRefresh()
        {
            UIManager.Instance.HideIndicator();

            Melvator.Farm.Farm.Instance.IsPreventReconnect = false;
            Melvator.Farm.Farm.Instance.isPausedForPurchase = false;
        }

        public static void TryPurchase(MonoBehaviour mono, string productId,
            Action<ResponseBase> successCallback,
            Func<ResponseBase, bool> errorCallback)
        {
            LockRefreshForPurchase();

            SDKHelper sdk = SDKFactory.GetSDK();
            sdk.StartProductPurchase(productId,
                (Product product) =>
                {
                    UnLockRefresh();

                    // Server confirmation runs as a coroutine on mono, so mono must stay active
                    // until it ends.
                    mono.StartCoroutine(Purchase(product, successCallback, errorCallback));
                },
                (Melvator.Helper.SDKHelper.SDKHelper.Error error) =>
                {
                    UnLockRefresh();

                    Analytics.Common.LogException(error.message);

                    if (error.code == IabPlugin.ERROR_ALREADY_OWNED)
                    {
                        // An already owned product is looked up in ProductManager's remaining
                        // products and sent for server confirmation again; if that list is null,
                        // nothing more happens and no alert is shown.
                        var list = ProductManager.Instance.RemainedProducts;
                        if (list != null)
                        {
                            Product product = list.Find(x => x.ProductId == productId);
                            mono.StartCoroutine(Purchase(product, successCallback, errorCallback));
                        }
                    }
                    else
                        ShowAlertUI(error);
                });
        }

        public static IEnumerator Purchase(Product product,
            Action<ResponseBase> successCallback,
            Func<ResponseBase, bool> errorCallback)
        {
            // Stops after logging when ProductManager has no metadata for the product, without
            // showing any dialog.
            var meta = ProductManager.Instance.Products;
            if (!meta.ContainsKey(product.ProductId))
            {
                Analytics.Common.LogException(string.Format("Error : No Products - {0}", product.ToString()));
                yield break;
            }


            ProductInfo info = meta[product.ProductId];


            UIManager.Instance.ShowIndicator();
            PurchaseProductAction action = new PurchaseProductAction(User.Instance.Context, product, info.IsoCurrencyCode, (double)info.Price);
            Melvator.Action.ActionHelper<ResponseBase> helper = new Melvator.Action.ActionHelper<ResponseBase>(action, false, false);
            yield return helper.StartCoroutine(
                (ResponseBase successResponse) =>
                {
                    Analytics.Common.LogTransaction(product);

                    // The product is consumed in IabPlugin only after the server has accepted the
                    // purchase; then the caller's success callback runs.
                    IabPlugin.Instance.Consume(product);

                    if (successCallback != null)
                    {
                        successCallback(successResponse);
                    }

                    return true;
                },
                (ResponseBase errorResponse) =>
                {
                    Analytics.Common.LogException(string.Format("Error PurchaseProductAction[{0}] - {1}", errorResponse.Result.ToString(), product.ToString()));

                    UnLockRefresh();

                    // AlreadyCompleted counts as done: the caller's error callback is asked first,
                    // and the stock alert shows only if it returns false; the product is still
                    // consumed. With a null error callback, no alert appears.
                    if (errorResponse.Result == ResultType.AlreadyCompleted)
                    {
                        if (errorCallback != null && !errorCallback(errorResponse))
                            ShowAlertUI(L.Get("Recommend.AlreadyBought"));

                        IabPlugin.Instance.Consume(product);
                        return true;
                    }

                    if (errorCallback != null)
                        return errorCallback(errorResponse);

                    return false;
                },
                true);
        }
    }
}
