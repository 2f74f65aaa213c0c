/*
 * Client-side action for asking a friend's help with one adventure order. It carries only
 * HelpParamValue, and its Execute does no local work: it returns RunOnServer and leaves the work
 * to the server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 모험 주문 하나에 친구의 도움을 요청한다.
	/// </summary>
	[ActionInfo(RequestType.Adv_HelpRequest, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvHelpRequestAction : ActionBase
	{
		public AdvHelpRequestAction(BaseSessionContext context, string helpParamValue) : base(context)
		{
			HelpParamValue = helpParamValue;
		}

		// "AdvId:주문 번호"
		public string HelpParamValue { get; set; }

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
