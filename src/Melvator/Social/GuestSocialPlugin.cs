/*
 * The guest login provider: the account is an access key the game server hands out
 * (RequestGuestAccessKeyAction), kept on the device like the other providers' uids. Login reuses
 * the stored key, so a returning guest keeps the same farm, and asks the server for a new one only
 * when none is stored. A guest has no SNS profile and no SNS friends.
 */
using Melvator.Helper.SDKHelper;
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections.Generic;

namespace Melvator.Social
{
    public class GuestSocialPlugin : SocialPlugin
    {
        static GuestSocialPlugin _instance;
        public static GuestSocialPlugin Instance { get { if (_instance == null) _instance = new GuestSocialPlugin(); return _instance; } }

        public override SocialType GetSocialType()
        {
            return SocialType.GUEST;
        }

        public override string GetSocialUid()
        {
            return GetSocialUidFromPrefs(GetSocialType());
        }

        public override void Login(Action<string> loginCallback, Action<string, string> errorCallback)
        {
            string uid = GetSocialUid();
            if (!string.IsNullOrEmpty(uid))
            {
                loginCallback(uid);
                return;
            }
            CoroutineManager.Instance.StartCoroutine(GetGuestUid(loginCallback, errorCallback));
        }

        public override bool IsLoggedIn()
        {
            return !string.IsNullOrEmpty(GetSocialUid());
        }

        public override bool DoingSilentLogin()
        {
            return false;
        }

        public override void Logout(Action<bool, string, string> callback)
        {
            ClearSocialUid(GetSocialType());
            callback(true, string.Empty, string.Empty);
        }

        public override void GetSnsInfo(Action<SnsInfo> successCallback, Action<string, string> errorCallback)
        {
            errorCallback(GetSocialType().ToString(), "a guest has no SNS profile");
        }

        public override void GetFriendList(Action<List<string>> callback)
        {
            callback(new List<string>());
        }

        protected override void Init()
        {
            // The server gives out the key on the first login; there is no SDK to start.
        }
    }
}
