/*
 * Holds server-sent settings as static properties and overwrites them by name from a key/value
 * map. Update looks up each key as a public static property, converts the value's string form to
 * that property's type and sets it. Keys with no matching property are logged with their source
 * and skipped. Properties missing from a map keep their earlier values, so defaults like the
 * reconnect and logout times stay until a server sends them. When two maps send the same key,
 * whichever Update call runs last decides.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Melvator
{
	// 서버가 내려주는 시스템 옵션.
	// 앱 정보(AWS)와 로그인 응답(systemOptionUpdate)의 키는 아래 속성 이름과 같고, 받은 값으로 덮어쓴다.
	public static class SystemOption
	{
		public static class UpdateFromServer
		{
			/// <summary>
			/// Only labels the warning for an unknown key; it does not change how values are
			/// applied.
			/// </summary>
			public enum From
			{
				AWS,
				LOGIN_SERVER
			}
		}

		// << 서버 >>
		public static string ServerId { get; set; }
		public static bool Disabled { get; set; }
		public static bool IsChinaBuild { get; set; }
		public static bool IsForAppleReview { get; set; }
		public static bool IsPurchaseClosed { get; set; }
		// 초 단위
		public static long ReconnectTime { get; set; } = 300;
		public static long LogoutTime { get; set; } = 3600;

		// << 기능 >>
		public static bool EnableCheatView { get; set; }
		public static bool EnableSubCheatView { get; set; }
		public static bool OpenInviteFeature { get; set; }
		public static bool OpenWriteAsSecretFeature { get; set; }
		public static bool OpenUpdateProfilePictureFeature { get; set; }
		public static bool OpenGuestLogin { get; set; } = true;
		public static bool OpenDownloadPopup { get; set; }
		public static bool EnableFreeGameMoneyShop { get; set; }
		public static bool EnablePreventedAsset { get; set; }
		public static bool IsAppReviewEnabled { get; set; }
		public static bool IsPolicyPopupEnabled { get; set; }
		public static bool IsDisableVersionStrDisplay { get; set; }
		public static bool IsUseSharedMaterial { get; set; }
		public static bool IsUseProfilerView { get; set; }
		public static bool FarmLazyLoading { get; set; }
		public static int VSyncCount { get; set; }
		public static long UnityMaximumAvailableDiskSpace { get; set; }
		public static string LocaleList { get; set; }
		public static string FirstQuestId { get; set; }
		public static int CBTPollOpenLevel { get; set; }

		// << 주소 >>
		public static string CBTPollURL { get; set; }
		public static string AppStoreURL { get; set; }
		public static string AndroidMarketURL { get; set; }
		public static string UsePolicyURL { get; set; }
		public static string PrivacyPolicyURL { get; set; }
		public static string OptionContactURL { get; set; }
		public static string UpdateHelpPageUrl { get; set; }
		public static string FriendInviteApplyURL { get; set; }
		public static string ArborDayEventPageUrl { get; set; }
		public static string AllaviaParam { get; set; }
		public static string IgaworksIOSKey { get; set; }
		public static string IgaworksIOSSecret { get; set; }

		/// <summary>
		/// Returns the key and secret through out parameters, as they were last set by Update or by
		/// direct assignment.
		/// </summary>
		public static void GetIgaworksIOSKey(out string key, out string secret)
		{
			key = IgaworksIOSKey;
			secret = IgaworksIOSSecret;
		}

		public static void Update(Dictionary<string, object> options, UpdateFromServer.From from)
		{
			// A null map changes nothing.
			if (options == null)
				return;

			foreach (var option in options) {
				// The lookup is case-sensitive and finds only properties, so a key must match a
				// property name above exactly. The nested type and the getter method never match.
				PropertyInfo property = typeof(SystemOption).GetProperty(option.Key, BindingFlags.Public | BindingFlags.Static);
				if (property == null) {
					Log.Logger.Instance.LogWarningFormat("SystemOption", "{0}: unknown option {1}", from, option.Key);
					continue;
				}
				// Example: a value of 600 for ReconnectTime becomes the string "600" and then the
				// long 600. A value of true for OpenInviteFeature becomes "True" and then the bool
				// true.
				property.SetValue(null, option.Value == null ? null : Convert.ChangeType(option.Value.ToString(), property.PropertyType));
			}
		}
	}
}
