/*
 * Request to hand Count of the item ItemId to the current newbie mission. Execute only returns
 * RunOnServer, leaving the checks and the reward to the server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// 신규 유저 이벤트의 미션에 아이템을 낸다. 낸 만큼의 보상은 서버가 정한다.
    /// </summary>
    [ActionInfo(RequestType.EventNewbie_Submit, typeof(ResponseBase))]
    public class EventNewbieSubmitAction : ActionBase
    {
        public EventNewbieSubmitAction(BaseSessionContext context, string itemId, int count)
            : base(context)
        {
            ItemId = itemId;
            Count = count;
        }

        public string ItemId { get; set; }
        /// <summary>
        /// Stored as given; zero or negative values are not checked here.
        /// </summary>
        public int Count { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
