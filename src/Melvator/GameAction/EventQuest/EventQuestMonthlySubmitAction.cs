/*
 * Carries a monthly event quest submission of an item count to one mission; on the client side it
 * does no local work and only answers with ResultType.RunOnServer.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// 이번 달 이벤트 퀘스트의 미션에 아이템을 낸다. 낸 만큼의 보상은 서버가 정한다.
    /// </summary>
    [ActionInfo(RequestType.EventQuestMonthly_Submit, typeof(ResponseQuestList))]
    public class EventQuestMonthlySubmitAction : ActionBase
    {
        public EventQuestMonthlySubmitAction(BaseSessionContext context, int missionIdx, string itemId, int count)
            : base(context)
        {
            MissionIdx = missionIdx;
            ItemId = itemId;
            Count = count;
        }

        /// <summary>
        /// MissionIdx, ItemId and Count keep the constructor arguments unchanged, and nothing here
        /// checks them, so any value given is passed along as it is.
        /// </summary>
        public int MissionIdx { get; set; }
        public string ItemId { get; set; }
        public int Count { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
