/*
 * Keeps settings on the device in Unity PlayerPrefs, each value under a fixed key that is mostly
 * the property's own name, with flags stored as the ints 1 and 0. Getters read PlayerPrefs on
 * every call and fall back to a per-setting default. SocialInfo is the exception: it is parsed
 * from JSON once and then served from a static field until it is set again. Every setter ends in
 * SetInt or SetString. GetZendeskLocale turns the stored Locale name into a support site language
 * code through a fixed table.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// 기기에 남는 게임 설정. 값마다 같은 이름의 PlayerPrefs 키에 둔다.
    /// </summary>
    public static class GameSettings
    {
        // 언어 이름을 고객 지원 사이트의 언어 코드로 바꾼다.
        private static readonly Dictionary<string, string> ZendeskLocales = new Dictionary<string, string>
        {
            { "Korean", "ko" },
            { "Japanese", "ja" },
            { "English", "en-us" },
            { "French", "fr" },
        };

        // 모든 설정을 지워도 소셜 연결은 남긴다.
        private static SocialInfo socialInfo;

        /// <summary>
        /// 고른 언어 이름 ("Korean" 등). 고르지 않았으면 빈 문자열.
        /// </summary>
        public static string Locale
        {
            get { return PlayerPrefs.GetString("Locale", string.Empty); }
            set { SetString("Locale", value); }
        }

        public static SocialInfo SocialInfo
        {
            get
            {
                if (socialInfo == null)
                {
                    string json = PlayerPrefs.GetString("SocialInfo", string.Empty);
                    // Read from PlayerPrefs only on first access; a missing or empty stored value
                    // yields a new SocialInfo instead of null.
                    socialInfo = string.IsNullOrEmpty(json) ? new SocialInfo() : JsonConvert.DeserializeObject<SocialInfo>(json);
                }
                return socialInfo;
            }
            set
            {
                socialInfo = value;
                // Setting null stores an empty string and clears the cached object, so the next
                // read returns a new empty SocialInfo, not null.
                SetString("SocialInfo", value == null ? string.Empty : JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Unlike the other flags in this group, this one defaults to true when never stored.
        /// </summary>
        public static bool IsDoubleClickToUseCash { get { return GetBool("IsDoubleClickToUseCash", true); } set { SetBool("IsDoubleClickToUseCash", value); } }
        public static bool SetFlagToRenewQuestData { get { return GetBool("SetFlagToRenewQuestData", false); } set { SetBool("SetFlagToRenewQuestData", value); } }
        public static bool IsWatchingOpening { get { return GetBool("IsWatchingOpening", false); } set { SetBool("IsWatchingOpening", value); } }
        public static bool IsPolicyAgreed { get { return GetBool("IsPolicyAgreed", false); } set { SetBool("IsPolicyAgreed", value); } }
        public static bool IsEndAskPush { get { return GetBool("IsEndAskPush", false); } set { SetBool("IsEndAskPush", value); } }
        public static int PushRejectCount { get { return PlayerPrefs.GetInt("PushRejectCount", 0); } set { SetInt("PushRejectCount", value); } }

        // << 리뷰 요청 >>
        public static bool IsReviewDone { get { return GetBool("IsReviewDone", false); } set { SetBool("IsReviewDone", value); } }
        public static bool IsNeverReview { get { return GetBool("IsNeverReview", false); } set { SetBool("IsNeverReview", value); } }
        public static int ReviewDialogShowCount { get { return PlayerPrefs.GetInt("ReviewDialogShowCount", 0); } set { SetInt("ReviewDialogShowCount", value); } }
        public static int ReviewDialogShowLoginCount { get { return PlayerPrefs.GetInt("ReviewDialogShowLoginCount", 0); } set { SetInt("ReviewDialogShowLoginCount", value); } }

        // << 알림: 켜 둔 것이 기본 >>
        public static bool IsNoticeField { get { return GetBool("IsNoticeField", true); } }
        /// <summary>
        /// These notice flags have only getters here and read true until a stored 0 turns them off.
        /// </summary>
        public static bool IsNoticeLivestock { get { return GetBool("IsNoticeLivestock", true); } }
        public static bool IsNoticeFactoryItem { get { return GetBool("IsNoticeFactoryItem", true); } }
        public static bool IsNoticeEvent { get { return GetBool("IsNoticeEvent", true); } }
        public static bool IsNoticeMidnight { get { return GetBool("IsNoticeMidnight", true); } }
        // 기타 알림 (보물상자, 종료 후 알림)은 푸시 질문이 General 로 저장한다.
        public static bool IsNoticeEtc { get { return GetBool("IsNoticeGeneral", true); } }

        public static string GetZendeskLocale()
        {
            string code;
            // Any Locale missing from ZendeskLocales, an unset one included, falls back to the
            // English code "en-us".
            return ZendeskLocales.TryGetValue(Locale, out code) ? code : ZendeskLocales["English"];
        }

        private static bool GetBool(string key, bool defaultValue)
        {
            // Only a stored 1 reads as true. When the key is absent, the default becomes 1 or 0
            // first; any other stored int, such as 2, reads false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        private static void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        private static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            // Saving after each write puts PlayerPrefs on disk at once instead of waiting for a
            // normal quit.
            PlayerPrefs.Save();
        }

        private static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
