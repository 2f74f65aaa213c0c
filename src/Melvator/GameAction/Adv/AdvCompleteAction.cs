/*
 * Declares an Adv_Complete request answered with ResponseAdvQuest, carrying MelvatorObjectId;
 * Execute only returns ResultType.RunOnServer, matching its EmptyClient mark.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 모험을 완료하고 보상을 받는다.
	/// </summary>
	[ActionInfo(RequestType.Adv_Complete, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvCompleteAction : ActionBase
	{
		public AdvCompleteAction(BaseSessionContext context, string melvatorObjectId) : base(context)
		{
			// Stored as given with no check, so a null argument stays null rather than becoming an
			// empty string.
			MelvatorObjectId = melvatorObjectId;
		}

		// 함께 보내는 일꾼, 없으면 빈 문자열
		public string MelvatorObjectId { get; set; }

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
