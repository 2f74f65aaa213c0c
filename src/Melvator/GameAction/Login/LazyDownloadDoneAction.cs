/*
 * Runs on the client, unlike most login actions. Execute marks the session user's lazy download as
 * done and always reports OK.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Login 
{
	/// <summary>
	/// GameServer `Lazy_Download_Done` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Lazy_Download_Done, typeof(ResponseBase))]
	public class LazyDownloadDoneAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public LazyDownloadDoneAction(BaseSessionContext context) : base(context)
		{
		}

		// Public Method
		// ------------------------------
		/// <summary>
	    /// 다운로드 완료시 호출하여 LazyDone 체크 해준다.
        /// </summary>
		public override ResponseBase Execute() 
        {
            ResponseBase response = new ResponseBase();
            // Nothing guards a repeat call: the flag simply stays true and OK is returned again.
            Context.User.IsLazyDownloadDone = true;
            response.Result = ResultType.OK;
            return response;
        }
	}
}
