/*
 * Implements the SDK helper used for DEFAULT and unrecognized SDK types, answering most calls
 * locally without an external SDK. On first run it seeds login preferences, and it registers guest
 * login only. Purchases succeed at once with a product whose id, transaction id and receipt all
 * equal the product id, and cash use is simulated from the user's balances. IapInit fills the
 * product manager with entries built from the product metadata. Platform, agreement, age and test
 * calls succeed immediately.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using Melvator.Farm;
using Melvator.Struct;
using Gs;
using Melvator.Util;
using Melvator.Social;
using Melvator.UI;
using Melvator.UI.small;
using Melvator;
using Melvator.Data;
using Melvator.IAP;
using Melvator.Model;
using Melvator.Structure;
using Melvator.Types;
using Melvator.UnityUtils;

namespace Melvator.Helper
{
    using Melvator.IAP;
    using Melvator.Helper.SDKHelper;

    internal class VoidSDKHelper : SDKHelper.SDKHelper
    {
        public VoidSDKHelper()
        {
        }

        public override SDKType GetSdkType()
        {
            return SDKType.DEFAULT;
        }

        public override void Initialize()
        {
            // The LoginInit flag makes the seeding run once: defaults are written only while the
            // flag is 0, then it is set to 1, so later runs keep any values changed since.
            int isInit = ObscuredPrefs.GetInt("LoginInit", 0);
            if (isInit == 0)
            {
                ObscuredPrefs.SetString("LoginServerUrl", "http://login-qa.example/");
                ObscuredPrefs.SetString("LoginUid", "SDK");
                ObscuredPrefs.SetString("LoginType", "0");
                ObscuredPrefs.SetInt("LoginInit", 1);
            }

            // Registers guest as the only social type, unlike the global helper's guest, Google
            // and Facebook.
            SocialPlugin.Initialize(new[] { SocialType.GUEST });
        }

        public override Dictionary<string, string> GetSDKConfigDictionary()
        {
            Dictionary<string, string> sdkConfigDictionary = new Dictionary<string, string>();
            sdkConfigDictionary["region"] = "kr";
            sdkConfigDictionary["store"] = GetStoreType().ToString();
            sdkConfigDictionary["platform"] = "android";

            return sdkConfigDictionary;
        }

        public override void Login(SocialType type, Action<string> loginCallback, Action<string, string> errorCallback)
        {
            SocialPlugin.GetInstance(type).Login(loginCallback, errorCallback);
        }

        public override void LoginWithCode(string code, string password, Action<string> loginCallback, Action<Error> errorCallback)
        {
        }

        public override void GetMyInfo(Action<SnsInfo> successCallback, Action<Error> errorCallback)
        {
            // Reports success with an empty SnsInfo.
            successCallback(new Helper.SDKHelper.SnsInfo());
        }

        public override void GetPlatformInfo(Action<Dictionary<PlatformType, SnsInfo>> successCallback, Action<Error> errorCallback)
        {
            Dictionary<PlatformType, SnsInfo> infoDictionary = new Dictionary<PlatformType, SnsInfo>();

            successCallback(infoDictionary);
        }

        public override void ConnectPlatform(PlatformType platformType, Action<object> successCallback, Action<Error> errorCallback)
        {
            successCallback(null);
        }

        public override void DisConnectPlatform(PlatformType platformType, Action<object> successCallback, Action<Error> errorCallback)
        {
            successCallback(null);
        }

        public override void PostPlatform(string from, PlatformType platformType, string message, string code, Action<object> successCallback, Action<Error> errorCallback)
        {
            successCallback(null);
        }

        public override void Logout(Action<bool, string, string> callback)
        {
            // Logs out through whichever social plugin SocialPlugin reports as current.
            SocialPlugin.CurrentSocialPlugin.Logout(callback);
        }

        public override void Unregister(Action<bool, string, string> callback)
        {
            callback(true, null, null);
        }

        public override void AccountSetting(Action<Error> errorCallback)
        {
        }

        public override void GetFriendList(Action<bool> callback, int maxNum)
        {
            // Reports false at once without fetching a friend list.
            callback(false);
        }

        public override void ActionLog(string type, Dictionary<string, string> parameters)
        {
        }

        public override void ShowAgreement(Helper.SDKHelper.AgreementType agreementType)
        {
        }

        public override void Agree(System.Action agreeCallback, System.Action<Error> errorCallback)
        {
            // Calls the agree callback at once; the error callback is not used.
            agreeCallback();
        }

        public override void SetAgeVerification(int yyyy, int mm, System.Action ageVerificationCallback, Action<Error> errorCallback)
        {
            ageVerificationCallback();
        }

        public override void StartProductPurchase(string productId, Action<Product> successCallback, Action<Error> errorCallback)
        {
             // No store is contacted: the product id doubles as transaction id and receipt, and
             // success is reported synchronously.
             var product = new Product()
             {
                ProductId = productId,
                TransactionId = productId,
                Receipt = productId
             };

            successCallback(product);
        }

        public override void UseCash(int amount, string productName, Action<PaymentResult> useCashCallback, Action<Error> errorCallback)
        {
            // Computes new balances without writing them back. Paid starts from Info.Cash and free
            // is reduced by amount, and any negative free value is taken from paid. Example: Cash
            // 100, FreeCash 30 and amount 50 give free -20, so paid 80, free 0, currency 80.
            int paidCurrency = User.Instance.Info.Cash;
            int freeCurrency = User.Instance.Info.FreeCash - amount;

            PaymentResult result = new PaymentResult();

            if (freeCurrency < 0)
            {
                paidCurrency += freeCurrency;
                freeCurrency = 0;
            }

            // currency is the sum of the two computed values, not a fresh read of Info.Cash.
            result.currency = paidCurrency + freeCurrency;
            result.freeCurrency = freeCurrency;
            result.paidCurrency = paidCurrency;

            useCashCallback(result);
        }

        public override void OpenWebview(int webviewId, string url)
        {
            Debug.LogFormat("OpenWebview {0} {1}", webviewId, url);
        }

        public override void CloseWebview(int webviewId)
        {
            Debug.LogFormat("CloseWebview {0}", webviewId);
        }

        public override void Test(System.Action successCallback, Action<Error> errorCallback)
        {
            successCallback();
        }

        public override void IapInit()
        {
            // Each non-null metadata entry becomes a ProductInfo keyed by its ProductId,
            // overwriting any existing entry with that key.
            foreach (var kv in ConstData.Instance.ProductMeta)
            {
                ProductMetaData productMetaData = kv.Value;
                if (productMetaData == null)
                {
                    continue;
                }

                // Title and description come from the product id and type. The metadata's Id is
                // reused as the price and in the price string, with a fixed currency code.
                ProductManager.Instance.Products[productMetaData.ProductId] = new ProductInfo()
                {
                    Title = productMetaData.ProductId,
                    Description =
                        string.Format("ProductId: {0}, ProductType: {1}", productMetaData.ProductId,
                            productMetaData.ProductType),
                    IsoCurrencyCode = "EDT",
                    Price = productMetaData.Id,
                    PriceStr = string.Format("§ {0}", productMetaData.Id),
                    Type = "inapp"
                };
            }
        }
    }
}
