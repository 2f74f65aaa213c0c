/*
 * Packages the client's app version, a string-keyed map of master data file info and an optional
 * game data version into a DataCheckInfo request. Only the game server does the work, and it
 * answers with ResponseDataInfo. The client Execute reads none of the three values.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Util;
using System.Collections.Generic;
using Melvator.Schema;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `DataCheckInfo` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.DataCheckInfo, typeof(ResponseDataInfo))]
	public class DataCheckInfoAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public DataCheckInfoAction(BaseSessionContext context, AppVersion appVersion, Dictionary<string, MasterFileInfo> masterDataHashInfo, string gameDataVersion = null) : base(context)
		{
			AppVersion = appVersion;
			MasterDataHashInfo = masterDataHashInfo;
            // Stays null when the caller leaves out the last argument.
            GameDataVersion = gameDataVersion;
		}

		// Attribute
		// ------------------------------
		/// <summary>
        /// 어플리케이션 버전정보
        /// </summary>
		public AppVersion AppVersion { get; set; }
		/// <summary>
		/// Each entry holds a file name, size and hash, and none of it is checked on the client.
		/// </summary>
		public Dictionary<string, MasterFileInfo> MasterDataHashInfo { get; set;}
        /// <summary>
        /// Lazy 추가 다운로드 완료후 체크할 데이터 버젼
        /// </summary>
        public string GameDataVersion { get; set;}

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			// Returning RunOnServer leaves all local user data untouched.
			return ResultType.RunOnServer;
		}
	}
}
