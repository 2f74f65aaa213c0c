/*
 * Request to fill one adventure order. It names the order Index, the helping FriendUid, the AdvId
 * and any Material to buy with cash. Execute does nothing locally and returns RunOnServer.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
	/// <summary>
	/// 모험 주문 하나를 채운다. 부족한 재료는 서버가 캐시로 산다.
	/// </summary>
	[ActionInfo(RequestType.Adv_PartlyComplete, typeof(ResponseAdvQuest), ActionInfoOption.Default)]
	public class AdvPartlyCompleteAction : ActionBase
	{
		public AdvPartlyCompleteAction(BaseSessionContext context, int index, string friendUid, int advId, Dictionary<string, int> material) : base(context)
		{
			Index = index;
			FriendUid = friendUid;
			AdvId = advId;
			Material = material;
		}

		/// <summary>
		/// Index, FriendUid and AdvId are only stored here, and nothing in this class checks their
		/// values or ranges.
		/// </summary>
		public int Index { get; set; }

		public string FriendUid { get; set; }

		public int AdvId { get; set; }

		// 부족해서 캐시로 사는 재료, 없으면 null
		public Dictionary<string, int> Material { get; set; }

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
