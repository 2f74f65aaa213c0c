/*
 * Wraps Unity's Social API, backed by the Google Play Games plugin, as one social login provider:
 * authenticate, sign out and list friend ids through callbacks. A successful login saves the local
 * user id through the base class, GetSocialUid returns it only while authenticated, and logout
 * clears it. Init makes the plugin the active Social platform, which Logout relies on when it
 * casts Social.Active.
 */
using GooglePlayGames;
using Melvator.Helper.SDKHelper;
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Melvator.Social
{
    public class GoogleSocialPlugin : SocialPlugin
    {
        static GoogleSocialPlugin _instance;
        public static GoogleSocialPlugin Instance { get { if (_instance == null) _instance = new GoogleSocialPlugin(); return _instance; } }

        public GoogleSocialPlugin()
        {            
        }

        public override SocialType GetSocialType()
        {
            return SocialType.GOOGLE;
        }

        public override string GetSocialUid()
        {
            // Returns the saved id only while the local user is authenticated; otherwise it
            // returns an empty string.
            if (UnityEngine.Social.localUser.authenticated)
            {
                return GetSocialUidFromPrefs(GetSocialType());
            }

            return string.Empty;
        }

        public override void Login(Action<string> loginCallback, Action<string, string> errorCallback)
        {
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success == true)
                {
                    string socialUid = UnityEngine.Social.localUser.id;

                    SaveSocialUidToPrefs(GetSocialType(), socialUid);
                    loginCallback(socialUid);
                }
                else
                {
                    // Every failed authentication reports SdkLoginByGoogleFailed with the same
                    // fixed reason.
                    errorCallback(ResultType.SdkLoginByGoogleFailed.ToString(), "authenticate failed");
                }
            });            
        }

        public override void Logout(Action<bool, string, string> callback)
        {
            CoroutineManager.Instance.StartCoroutine(LogoutCoroutine(callback));            
        }

        IEnumerator LogoutCoroutine(Action<bool, string, string> callback)
        {
            // When neither a guest nor a Facebook id is saved, GetGuestUid runs to completion
            // before signing out.
            if (string.IsNullOrEmpty(GetSocialUidFromPrefs(SocialType.GUEST)) &&
                string.IsNullOrEmpty(GetSocialUidFromPrefs(SocialType.FACEBOOK)))
            {
                // SKIP : it must be seed session
                yield return CoroutineManager.Instance.StartCoroutine(GetGuestUid());
            }

            ((PlayGamesPlatform)UnityEngine.Social.Active).SignOut();

            // Polls every 0.1 seconds until the user is no longer authenticated, then clears the
            // saved id and always reports success.
            while (UnityEngine.Social.localUser.authenticated)
                yield return new WaitForSeconds(0.1f);

            ClearSocialUid(GetSocialType());

            callback(true, string.Empty, string.Empty);
        }

        public override void GetFriendList(Action<List<string>> callback)
        {
            // The callback always runs; a failed load gives an empty list, and a successful one
            // gives the id of every loaded friend.
            UnityEngine.Social.localUser.LoadFriends((bool success) =>
            {
                List<string> friendList = new List<string>();

                if (success)
                {
                    IUserProfile[] profileArray = UnityEngine.Social.localUser.friends;
                    foreach (var profile in profileArray)
                    {
                        friendList.Add(profile.id);
                    }
                }

                callback(friendList);
            });
        }
        
        public override void GetSnsInfo(Action<Melvator.Helper.SDKHelper.SnsInfo> successCallback, Action<string, string> errorCallback)
        {
            
        }

        public override bool DoingSilentLogin()
        {
            return false;
        }

        public override bool IsLoggedIn()
        {
            // Checks for a null local user before reading its authenticated flag.
            return (UnityEngine.Social.localUser != null && UnityEngine.Social.localUser.authenticated);
        }

        protected override void Init()
        {
			// China builds skip activation entirely; debug logging is enabled only for development
			// builds.
			if (SystemOption.IsChinaBuild)
				return;
			
            PlayGamesPlatform.DebugLogEnabled = Version.IsDevelopmentBuild(Version.DeployTarget);
            PlayGamesPlatform.Activate();            
        }
    }
}
