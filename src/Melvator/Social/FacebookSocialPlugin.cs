/*
 * Wraps the Facebook SDK as one social login provider: login with read permissions, logout, friend
 * ids and basic profile info, all reported through callbacks. A successful login saves the
 * Facebook user id through the base class, so GetSocialUid can return it later while a session and
 * access token exist. Logout clears that id. Init must have started FB.Init before the other
 * calls, and the single shared instance is created lazily.
 */
using Facebook.Unity;
using Melvator.Helper.SDKHelper;
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Melvator.Social
{
    public class FacebookSocialPlugin : SocialPlugin
    {
        /// <summary>
        /// Requests profile, email and friends access at login; friend listing depends on the
        /// user_friends grant.
        /// </summary>
        private static readonly ReadOnlyCollection<string> ReadPermissions = new List<string>() { "public_profile", "email", "user_friends" }.AsReadOnly();
        private static readonly string MeQueryApi = "/me";
        private static readonly string FriendsQueryApi = "/me/friends";

        static FacebookSocialPlugin _instance;
        public static FacebookSocialPlugin Instance { get { if (_instance == null) _instance = new FacebookSocialPlugin(); return _instance; } }

        public FacebookSocialPlugin()
        {
        }

        #region Override Methods
        public override SocialType GetSocialType()
        {
            return SocialType.FACEBOOK;
        }

        public override string GetSocialUid()
        {
            // Returns the saved id only while both the SDK and a current access token report a
            // session; otherwise it returns an empty string.
            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
            {
                return GetSocialUidFromPrefs(GetSocialType());
            }

            return string.Empty;
        }

        public override void Login(Action<string> loginCallback, Action<string, string> errorCallback)
        {
            FB.LogInWithReadPermissions(ReadPermissions, (ILoginResult result) =>
            {
                // Checks run in this order: null, error text, cancel, then a non-empty raw result.
                // Each failure reports SdkLoginByFacebookFailed with a short reason, and only the
                // last case saves the user id and calls loginCallback.
                if (result == null)
                {
                    errorCallback(ResultType.SdkLoginByFacebookFailed.ToString(), "null response");
                    return;
                }

                if (string.IsNullOrEmpty(result.Error) == false)
                {
                    errorCallback(ResultType.SdkLoginByFacebookFailed.ToString(), result.Error);
                    return;
                }

                if (result.Cancelled)
                {
                    errorCallback(ResultType.SdkLoginByFacebookFailed.ToString(), "Cancelled");
                    return;
                }

                if (string.IsNullOrEmpty(result.RawResult) == false)
                {
                    string socialUid = result.AccessToken.UserId;

                    SaveSocialUidToPrefs(GetSocialType(), socialUid);
                    loginCallback(socialUid);

                    return;
                }

                errorCallback(ResultType.SdkLoginByFacebookFailed.ToString(), "empty response");
            });
        }

        public override void Logout(Action<bool, string, string> callback)
        {
            CoroutineManager.Instance.StartCoroutine(LogoutCoroutine(callback));
        }

        IEnumerator LogoutCoroutine(Action<bool, string, string> callback)
        {
            // When neither a guest nor a Google id is saved, GetGuestUid runs to completion before
            // signing out.
            if (string.IsNullOrEmpty(GetSocialUidFromPrefs(SocialType.GUEST)) &&
                string.IsNullOrEmpty(GetSocialUidFromPrefs(SocialType.GOOGLE)))
            {
                // SKIP : it must be seed session
                yield return CoroutineManager.Instance.StartCoroutine(GetGuestUid());
            }

            FB.LogOut();

            // Polls every 0.1 seconds until the SDK reports logged out, then clears the saved id;
            // the callback always reports success with an empty code and message.
            while (FB.IsLoggedIn)
                yield return new WaitForSeconds(0.1f);

            ClearSocialUid(GetSocialType());

            callback(true, string.Empty, string.Empty);
        }

        public override void GetFriendList(Action<List<string>> callback)
        {
            // The callback always runs, with an empty list when the reply is empty or has no
            // "data"; entries without a non-null "id" are skipped.
            FB.API(FriendsQueryApi, HttpMethod.GET, (IGraphResult result) =>
            {
                List<string> facebookFriendList = new List<string>();

                if (string.IsNullOrEmpty(result.RawResult) == false
                    && result.ResultDictionary.ContainsKey("data"))
                {
                    List<object> entriesList = (List<object>)result.ResultDictionary["data"];
                    if (entriesList != null)
                    {
                        for (int i = 0; i < entriesList.Count; i++)
                        {
                            Dictionary<string, object> entriesDictionary = (Dictionary<string, object>)entriesList[i];
                            if (entriesDictionary.ContainsKey("id"))
                            {
                                if (entriesDictionary["id"] != null)
                                {
                                    facebookFriendList.Add(entriesDictionary["id"].ToString());
                                }
                            }
                        }
                    }
                }

                callback(facebookFriendList);
            });
        }

        public override void GetSnsInfo(Action<Melvator.Helper.SDKHelper.SnsInfo> successCallback, Action<string, string> errorCallback)
        {
            FB.API(MeQueryApi, HttpMethod.GET, (IGraphResult result) =>
            {
                if (string.IsNullOrEmpty(result.RawResult) == false)
                {
                    Debug.LogFormat("{0} - {1}", "RawResult", result.RawResult);
                    // Success needs only a non-empty raw reply; the id comes from the current
                    // access token, and the profile picture address is built from that id, not
                    // read from the reply.
                    successCallback(new SnsInfo()
                    {
                        PlatformType = PlatformType.FACEBOOK,
                        ExternalUid = AccessToken.CurrentAccessToken.UserId,
                        ProfileUrl = string.Format("http://graph.facebook.com/{0}/picture?type=large", AccessToken.CurrentAccessToken.UserId),
                    });
                }
                else
                {
                    // Failure passes an empty code with the SDK's error text.
                    errorCallback(string.Empty, result.Error);
                }
            });
        }

        public override bool DoingSilentLogin()
        {
            return false;
        }

        public override bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        protected override void Init()
        {
            // Initializes only once, with no init or visibility callbacks.
            if (FB.IsInitialized == false)
                FB.Init(null, null);
        }
        #endregion
    }
}
