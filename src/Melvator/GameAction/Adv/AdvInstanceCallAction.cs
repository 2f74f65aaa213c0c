using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 기다리는 비행선을 캐시로 바로 부른다.
	/// </summary>
	[ActionInfo(RequestType.Adv_InstanceCall, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvInstanceCallAction : ActionBase
	{
		public AdvInstanceCallAction(BaseSessionContext context, int clientRemains) : base(context)
		{
			ClientRemains = clientRemains;
		}

		// 클라이언트가 본 남은 시간(초)
		public int ClientRemains { get; set; }

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
