/*
 * Requests a guest access key and carries an AddUserList flag. Like Login it has the
 * AllowAnonymous option, and the server returns ResponseGuestAccessKey.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `RequestGuestAccessKey` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.RequestGuestAccessKey, typeof(ResponseGuestAccessKey), ActionInfoOption.AllowAnonymous)]
	public class RequestGuestAccessKeyAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public RequestGuestAccessKeyAction(BaseSessionContext context, bool addUserList) : base(context)
		{
			// Stored as given; the client Execute never reads it.
			AddUserList = addUserList;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// Matching 유저를 찾은 후 넘어온다.
		/// </summary>
		public bool AddUserList { get; set; }

		// Public Method
		// ------------------------------
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() {
			return ResultType.RunOnServer;
		}
	}
}
