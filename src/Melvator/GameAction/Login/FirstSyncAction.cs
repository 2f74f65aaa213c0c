/*
 * Sends a FirstSync request with a profile URL, a device token and the app version, and leaves all
 * of the handling to the game server, which replies with ResponseFirstSync.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `FirstSync` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.FirstSync, typeof(ResponseFirstSync))]
	public class FirstSyncAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public FirstSyncAction(BaseSessionContext context, string profileUrl, string deviceToken, AppVersion appVersion) : base(context)
		{
            // All three values are kept exactly as passed, with no check for null or empty input
            // on the client.
            ProfileUrl = profileUrl;
            DeviceToken = deviceToken;
			AppVersion = appVersion;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 소셜 로그인 시 게임 프로필 URL
		/// </summary>
        public string ProfileUrl { get; set; }
		/// <summary>
        /// 단말 DeviceToken
        /// </summary>
        public string DeviceToken { get; set; }
		/// <summary>
        /// 클라이언트 버젼 정보
        /// </summary>
        public AppVersion AppVersion { get; set; }

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// Returning RunOnServer means the local user data is not touched.
			return ResultType.RunOnServer;
		}
	}
}
