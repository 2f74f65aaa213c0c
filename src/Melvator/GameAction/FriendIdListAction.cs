/*
 * Friend_FollowList action paired with ResponseFollowList, whose constructor is marked obsolete in
 * favor of FirstPollingAction. Execute only returns the RunOnServer result under the EmptyClient
 * option.
 */
namespace Melvator.GameAction
{

	using System;

	using Melvator.Attribute;
	using Melvator.Context;
	using Melvator.Network;
	using Melvator.Response;

	[ActionInfo(RequestType.Friend_FollowList,
	  typeof(ResponseFollowList), ActionInfoOption.Default)]
	public class FriendIdListAction : ActionBase
	{
		[Obsolete("Use FirstPollingAction")]
		public FriendIdListAction(BaseSessionContext context) : base(context) { }

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return (ResponseBase)Types.ResultType.RunOnServer;
		}
	}
}
