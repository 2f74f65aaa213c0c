/*
 * Keeps one initialized login plugin per social type and stores each type's account uid on the
 * device under a per-type key in obscured prefs. Initialize builds the requested plugins and moves
 * uids saved under the older single-key layout into the per-type keys. The current type is
 * whichever of Facebook, Google or guest first has a stored uid, and every save or clear refreshes
 * User.Instance.SocialInfo to match. ConnectSocial logs in first if the plugin has no uid yet,
 * then sends the uid to the server. If the server rejects the link, the plugin logs out again and
 * may hand over to the farm selection screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Response;
using Melvator.Types;
using Melvator.GameAction.Login;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.small;
using UnityEngine;

namespace Melvator.Social
{
    public abstract class SocialPlugin
    {
        /// <summary>
        /// Formatted with the enum value, so the key is the member name appended, e.g.
        /// SocialType.GOOGLE gives "LoginUidGOOGLE"; renaming an enum member leaves its stored uid
        /// under the old key.
        /// </summary>
        private static readonly string SocialUidPrefsKey = "LoginUid{0}";
        /// <summary>
        /// Cache of initialized plugins, filled by GetPluginInstance and read by GetInstance and
        /// CurrentSocialPlugin.
        /// </summary>
        private static Dictionary<SocialType, SocialPlugin> typePluginMap = new Dictionary<SocialType, SocialPlugin>();

        /// <summary>
        /// Returns the cached plugin, or creates and initializes one the first time a type is
        /// requested.
        /// </summary>
        public static SocialPlugin GetInstance(SocialType type)
        {
            if (typePluginMap.ContainsKey(type))
                return typePluginMap[type];

            return GetPluginInstance(type);
        }

        /// <summary>
        /// Any type without its own case falls back to the guest plugin, and the result is cached
        /// under the requested type. Init runs on every call, including calls for a type that is
        /// already cached.
        /// </summary>
        private static SocialPlugin GetPluginInstance(SocialType type)
        {
            SocialPlugin plugin = null;
            switch (type)
            {
                case SocialType.GOOGLE:
                    plugin = GoogleSocialPlugin.Instance;
                    break;
                case SocialType.FACEBOOK:
                    plugin = FacebookSocialPlugin.Instance;
                    break;
                case SocialType.GUEST:
                default:
                    plugin = GuestSocialPlugin.Instance;
                    break;
            }

            plugin.Init();
            typePluginMap[type] = plugin;
            return plugin;
        }

        public static SocialPlugin CurrentSocialPlugin
        {
            // Indexes the cache directly, so the stored type must have been registered through
            // Initialize or GetInstance first; a missing key throws.
            get { return typePluginMap[GetSocialTypeFromPrefs()]; }
        }

        /// <summary>
        /// True when no type has a stored uid, for example on a device that was never linked or
        /// after every uid was cleared.
        /// </summary>
        public static bool IsEmpty()
        {
            var socialTypes = new List<SocialType> {SocialType.FACEBOOK, SocialType.GOOGLE, SocialType.GUEST};
            for (int i = 0; i < socialTypes.Count; i++)
            {
                if (!string.IsNullOrEmpty(GetSocialUidFromPrefs(socialTypes[i])))
                    return false;
            }
            return true;
        }

        public static void Initialize(SocialType[] socialTypes)
        {
            foreach (var type in socialTypes)
                GetPluginInstance(type);

            // A value of -1 means the old single-key layout was never written, so there is nothing
            // to migrate.
            var oldSocialType = ObscuredPrefs.GetInt("SocialType", -1);
            if (oldSocialType >= 0)
            {
                var oldSocialTypeEnum = (SocialType)Enum.ToObject(typeof(SocialType), oldSocialType);
                // In the old layout a guest kept its uid under "GuestAccessKey" and every other
                // type kept it under "LoginUid".
                var oldPrefsKey = (int)oldSocialTypeEnum == (int)SocialType.GUEST ? "GuestAccessKey" : "LoginUid";
                string oldUid = ObscuredPrefs.GetString(oldPrefsKey);
                if (!string.IsNullOrEmpty(oldUid))
                {
                    // Copies the old uid to the per-type key, e.g. an old type of FACEBOOK with a
                    // uid under "LoginUid" ends up under "LoginUidFACEBOOK".
                    ObscuredPrefs.SetString(string.Format(SocialUidPrefsKey, oldSocialTypeEnum), oldUid);
                    ObscuredPrefs.Save();
                }
                // The old keys are deleted even when no uid was found, and the migration is gated
                // on the "SocialType" key, so it runs at most once.
                ObscuredPrefs.DeleteKey("SocialType");
                ObscuredPrefs.DeleteKey("GuestAccessKey");
                ObscuredPrefs.DeleteKey("LoginUid");
                ObscuredPrefs.Save();
            }
        }

        /// <summary>
        /// Checks the types in the fixed priority Facebook, Google, guest and returns the first
        /// with a stored uid. With none stored it still returns GUEST, so only IsEmpty can tell
        /// "guest" apart from "nothing stored".
        /// </summary>
        public static SocialType GetSocialTypeFromPrefs()
        {
            var socialTypes = new List<SocialType> {SocialType.FACEBOOK, SocialType.GOOGLE, SocialType.GUEST};
            for (int i = 0; i < socialTypes.Count; i++)
            {
                if (!string.IsNullOrEmpty(GetSocialUidFromPrefs(socialTypes[i])))
                    return socialTypes[i];
            }

            return SocialType.GUEST;
        }

        public static string GetSocialUidFromPrefs(SocialType type)
        {
            return ObscuredPrefs.GetString(string.Format(SocialUidPrefsKey, type));
        }

        /// <summary>
        /// Persists at once and rebuilds SocialInfo in priority order, so saving a guest uid while
        /// a Facebook uid exists leaves SocialInfo on Facebook.
        /// </summary>
        public static void SaveSocialUidToPrefs(SocialType type, string uid)
        {
            ObscuredPrefs.SetString(string.Format(SocialUidPrefsKey, type), uid);
            ObscuredPrefs.Save();
            UpdateSocialInfo();
        }

        /// <summary>
        /// Clearing a type lets the next type in priority become current, e.g. clearing Facebook
        /// while a guest uid is stored makes the guest uid current.
        /// </summary>
        public static void ClearSocialUid(SocialType type)
        {
            ObscuredPrefs.DeleteKey(string.Format(SocialUidPrefsKey, type));
            ObscuredPrefs.Save();
            UpdateSocialInfo();
        }

        /// <summary>
        /// Rebuilds SocialInfo from prefs so it matches the highest-priority stored uid; with none
        /// stored, the type is GUEST.
        /// </summary>
        private static void UpdateSocialInfo()
        {
            var type = GetSocialTypeFromPrefs();
            User.Instance.SocialInfo = new SocialInfo()
            {
                SocialType = type,
                Uid = SocialPlugin.GetSocialUidFromPrefs(type),
            };
        }

        /// <summary>
        /// Removes the key of every enum value, not only the three that the lookups check.
        /// </summary>
        public static void ClearSocialUidAll()
        {
            foreach (var type in (SocialType[])Enum.GetValues(typeof(SocialType)))
                ObscuredPrefs.DeleteKey(string.Format(SocialUidPrefsKey, type));

            ObscuredPrefs.Save();
            UpdateSocialInfo();
        }

        #region Implements

        protected abstract void Init();

        public abstract SocialType GetSocialType();

        public abstract string GetSocialUid();

        /// <summary>
        /// Login reports the new uid on success, or an error code and message on failure;
        /// ConnectSocial relies on exactly these two outcomes.
        /// </summary>
        public abstract void Login(Action<string> loginCallback, Action<string, string> errorCallback);

        public abstract bool IsLoggedIn();

        public abstract bool DoingSilentLogin();

        public abstract void Logout(Action<bool, string, string> callback);

        public abstract void GetSnsInfo(Action<Helper.SDKHelper.SnsInfo> successCallback, Action<string, string> errorCallback);

        public abstract void GetFriendList(Action<List<string>> callback);

        #endregion

        /// <summary>
        /// Shows the busy indicator for the whole flow. It is hidden again either by the login
        /// error branch here or by one of the two server callbacks in StartConnectSocial.
        /// </summary>
        public void ConnectSocial(MonoBehaviour coroutineHandler, System.Action successCallback)
        {
            UIManager.Instance.ShowIndicator();

            string uid = GetSocialUid();
            // With no uid yet the plugin must log in first; the uid that login returns then
            // follows the same path as an existing one.
            if(string.IsNullOrEmpty(uid))
            {
                Login(delegate(string newUid)
                {
                    ConnectSocialContinue(newUid, coroutineHandler, successCallback);
                }, delegate(string errorCode, string errorMsg)
                {
                    UIManager.Instance.HideIndicator();
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null)
                    {
                        // Shows the error as "[code] message".
                        alertUI.Show(string.Format("[{0}] {1}", errorCode, errorMsg));
                    }
                });
            }
            else
            {
                ConnectSocialContinue(uid, coroutineHandler, successCallback);
            }
        }

        private void ConnectSocialContinue(string uid, MonoBehaviour coroutineHandler, System.Action successCallback)
        {
            // The request runs as a coroutine on the caller's MonoBehaviour, so it stops if that
            // object is disabled or destroyed.
            coroutineHandler.StartCoroutine(StartConnectSocial(uid, coroutineHandler, successCallback));
        }

        private IEnumerator StartConnectSocial(string uid, MonoBehaviour coroutineHandler, System.Action successCallback)
        {
            SocialInfo socialInfo = new SocialInfo
            {
                SocialType = this.GetSocialType(),
                Uid = uid,
            };

            ActionHelper<ResponseUserPartInfo> helper = new ActionHelper<ResponseUserPartInfo>(
                new ConnectSocialAction(User.Instance.Context, socialInfo, false),
                false,
                false);
            yield return helper.StartCoroutine(delegate(ResponseUserPartInfo response)
            {
                UIManager.Instance.HideIndicator();
                {
                    if(socialInfo == null)
                    {                        
                        socialInfo = new SocialInfo
                        {
                            SocialType = this.GetSocialType(),
                            Uid = uid,
                        };
                    }
                    // The new type and uid are put on the user only after the server accepts the
                    // link; a Facebook link also clears IsProfileCustomized.
                    User.Instance.SocialInfo = socialInfo;
                    if(socialInfo.SocialType == SocialType.FACEBOOK)
                    {
                        User.Instance.Info.IsProfileCustomized = false;
                    }
                }
                if (successCallback != null)
                {
                    successCallback();
                }
                
                return true;
            }, delegate(ResponseUserPartInfo errorResponse)
            {
                UIManager.Instance.HideIndicator();

                // 소셜 연동에 실패한 경우 소셜 로그아웃.
                this.Logout(delegate
                {
                });

                // An Invalid result that carries info opens the farm selection screen. It receives
                // this plugin, the attempted social info and the original success callback, so the
                // flow continues there.
                if (errorResponse.Result == ResultType.Invalid &&
                    errorResponse.info != null)
                {
                    SelectFarmUI selectFarmUI = UIManager.Instance.Open<SelectFarmUI>();
                    if (selectFarmUI != null)
                    {
                        selectFarmUI.Show(this, socialInfo, errorResponse.info, successCallback);
                    }
                    return true;
                }
                else
                {
                    // Any other failure only shows the result name.
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null)
                    {
                        alertUI.Show(errorResponse.Result.ToString());
                    }
                }
                return false;
            }, false);
        }

        /// <summary>
        /// Asks the server for a guest access key and stores it as the guest uid, which also
        /// refreshes SocialInfo, then passes it to successCallback. On failure, errorCallback gets
        /// the numeric result code and its enum name and shows the failure itself; without one the
        /// action's own error popup shows it.
        /// </summary>
        public IEnumerator GetGuestUid(Action<string> successCallback = null, Action<string, string> errorCallback = null)
        {
            GameAction.ActionBase action = new RequestGuestAccessKeyAction(User.Instance.Context, true);
            ActionHelper<ResponseGuestAccessKey> helper = new ActionHelper<ResponseGuestAccessKey>(action, false, false);
            yield return helper.StartCoroutine(delegate(ResponseGuestAccessKey response)
            {
                SaveSocialUidToPrefs(SocialType.GUEST, response.GuestAccessKey);

                if (successCallback != null)
                {
                    successCallback(response.GuestAccessKey);
                }
                return true;
            }, delegate(ResponseGuestAccessKey response)
            {
                if (errorCallback != null)
                {
                    errorCallback(((int)response.Result).ToString(), response.Result.ToString());
                }
                return errorCallback != null;
            }, false);
        }
    }
}
