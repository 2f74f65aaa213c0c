/*
 * Implements the SDK helper for the GLOBAL type. Login and logout go through the social plugin,
 * which is set up with guest, Google and Facebook. Purchases go to the IAP plugin with a generated
 * profile string, and cash spending is computed locally on the user's info. Most platform calls
 * (my info, platform info, connect, disconnect, post, unregister, agree, age check, test) report
 * success at once with empty or null data. Several others do nothing at all.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Farm;
using Melvator.Struct;
using Gs;
using Melvator.Util;
using Melvator.Social;
using Melvator.UnityUtils;
using Melvator.UI;
using Melvator.UI.small;
using Melvator;
using Melvator.Data;
using Melvator.IAP;
using Melvator.Model;
using Melvator.Structure;
using Melvator.Types;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Melvator.Helper
{
    using Melvator.IAP;
    using Melvator.Helper.SDKHelper;

    internal class GlobalSDKHelper : SDKHelper.SDKHelper
    {
        public GlobalSDKHelper()
        {
        }

        public override SDKType GetSdkType()
        {
            return SDKType.GLOBAL;
        }

        public override void Initialize()
        {
            // Sets which social types the social plugin supports; Login later asks it for the
            // instance of the requested type.
            SocialPlugin.Initialize(new[] { SocialType.GUEST, SocialType.GOOGLE, SocialType.FACEBOOK });
        }

        public override Dictionary<string, string> GetSDKConfigDictionary()
        {
            Dictionary<string, string> sdkConfigDictionary = new Dictionary<string, string>();
            // The region and platform values are fixed; only the store entry comes from
            // GetStoreType.
            sdkConfigDictionary["region"] = "kr";
            sdkConfigDictionary["store"] = GetStoreType().ToString();
            sdkConfigDictionary["platform"] = "android";

            return sdkConfigDictionary;
        }

        public override void Login(SocialType type, Action<string> loginCallback, Action<string, string> errorCallback)
        {
            // Callbacks pass through unchanged, so success and error reporting are whatever the
            // social plugin instance does.
            SocialPlugin.GetInstance(type).Login(loginCallback, errorCallback);
        }

        public override void LoginWithCode(string code, string password, Action<string> loginCallback,
            Action<Error> errorCallback)
        {
        }

        public override void GetMyInfo(Action<SnsInfo> successCallback, Action<Error> errorCallback)
        {
            // Reports success with an empty SnsInfo whose fields keep their defaults.
            successCallback(new Helper.SDKHelper.SnsInfo());
        }

        public override void GetPlatformInfo(Action<Dictionary<PlatformType, SnsInfo>> successCallback,
            Action<Error> errorCallback)
        {
            Dictionary<PlatformType, SnsInfo> infoDictionary = new Dictionary<PlatformType, SnsInfo>();

            // Reports success with an empty map, so no platform accounts are listed.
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

        public override void PostPlatform(string from, PlatformType platformType, string message, string code,
            Action<object> successCallback, Action<Error> errorCallback)
        {
            successCallback(null);
        }

        public override void Logout(Action<bool, string, string> callback)
        {
            // Logs out through SocialPlugin.CurrentSocialPlugin rather than a type-specific
            // instance.
            SocialPlugin.CurrentSocialPlugin.Logout(callback);
        }

        public override void Unregister(Action<bool, string, string> callback)
        {
            // Reports success with no error code or message, without contacting any service.
            callback(true, null, null);
        }

        public override void AccountSetting(Action<Error> errorCallback)
        {
        }

        public override void GetFriendList(Action<bool> callback, int maxNum)
        {
        }

        public override void ActionLog(string type, Dictionary<string, string> parameters)
        {
        }

        public override void ShowAgreement(Helper.SDKHelper.AgreementType agreementType)
        {
            // TERMS picks the use-policy URL; every other agreement type picks the privacy-policy
            // URL. An empty or null setting means nothing is opened.
            string agreementUrl = agreementType == AgreementType.TERMS ? SystemOption.UsePolicyURL : SystemOption.PrivacyPolicyURL;
            if (string.IsNullOrEmpty(agreementUrl) == true)
            {
                return;
            }

            // The stored URL is a format string whose {0} is replaced by the locale from
            // GameSettings.GetZendeskLocale.
            agreementUrl = string.Format(agreementUrl, GameSettings.GetZendeskLocale());

            Application.OpenURL(agreementUrl);
        }

        public override void Agree(System.Action agreeCallback, System.Action<Error> errorCallback)
        {
            agreeCallback();
        }

        public override void SetAgeVerification(int yyyy, int mm, System.Action ageVerificationCallback, Action<Error> errorCallback)
        {
            ageVerificationCallback();
        }

        public override void StartProductPurchase(string productId, Action<Product> successCallback,
            Action<Error> errorCallback)
        {
            // The profile joins user key, product id and current timestamp with dashes. For
            // example, key abc, product gem1 and timestamp 1700 give abc-gem1-1700.
            string profile = string.Format("{0}-{1}-{2}", User.Instance.Key, productId, Timer.GetTimestamp());
            IabPlugin.Instance.Purchase(productId, profile, successCallback, errorCallback);
        }


        public override void UseCash(int amount, string productName, Action<PaymentResult> useCashCallback, Action<Error> errorCallback)
        {
            // Free cash is spent first, and only the shortfall comes from paid cash. Example: free
            // 30, paid 100 and amount 50 give free 0, paid 80; amount 20 gives free 10 with paid
            // unchanged.
            if (User.Instance.Info.FreeCash < amount)
            {
                User.Instance.Info.PaidCash -= (amount - User.Instance.Info.FreeCash);
                User.Instance.Info.FreeCash = 0;
            }
            else
            {
                User.Instance.Info.FreeCash -= amount;
            }

            PaymentResult result = new PaymentResult();

            // The result reads the totals back from User.Instance.Info after the deduction, so
            // currency is whatever Info.Cash reports for the new balances.
            result.currency = User.Instance.Info.Cash;
            result.freeCurrency = User.Instance.Info.FreeCash;
            result.paidCurrency = User.Instance.Info.PaidCash;

            useCashCallback(result);
        }

        public override void OpenWebview(int webviewId, string url)
        {
            // Only logs the request; no webview is opened here.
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
        }
    }
}
