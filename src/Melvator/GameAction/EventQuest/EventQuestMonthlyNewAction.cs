/*
 * Request for this month's event quest with no parameters beyond the session context. Execute only
 * returns RunOnServer, and the list comes back as a ResponseQuestList.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// 이번 달의 이벤트 퀘스트를 새로 받는다. 미션은 서버가 고른다.
    /// </summary>
    [ActionInfo(RequestType.EventQuestMonthly_New, typeof(ResponseQuestList))]
    public class EventQuestMonthlyNewAction : ActionBase
    {
        /// <summary>
        /// Takes only the session context.
        /// </summary>
        public EventQuestMonthlyNewAction(BaseSessionContext context)
            : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
