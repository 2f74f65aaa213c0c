/*
 * Carries social sign-in details and the app version in a Login request that only the game server
 * carries out, and the server answers with ResponseLogin. It carries the AllowAnonymous option, as
 * the guest access key request does.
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
	/// GameServer `Login` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Login, typeof(ResponseLogin), ActionInfoOption.AllowAnonymous)]
	public class LoginAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public LoginAction(BaseSessionContext context, SocialInfo socialInfo, AppVersion appVersion) : base(context)
		{
			// Both values are stored as given, with no null or empty check here.
			SocialInfo = socialInfo;
			AppVersion = appVersion;
		}

		// Attribute
		// ------------------------------
		/// <summary>
        /// 구글, 페이스북, G2로 로그인 시
        /// </summary>
		public SocialInfo SocialInfo { get; set; }
		/// <summary>
        /// 어플리케이션 버전정보
        /// </summary>
		public AppVersion AppVersion { get; set; }

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// The client Execute only returns RunOnServer and changes no local state.
			return ResultType.RunOnServer;
		}
	}
}
