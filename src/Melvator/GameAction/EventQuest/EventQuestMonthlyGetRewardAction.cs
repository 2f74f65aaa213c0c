/*
 * Request for the reward of one monthly event quest mission, picked by MissionIdx and sent with a
 * Locale. Execute only returns RunOnServer, and the answer is a ResponseQuestList.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// 이번 달 이벤트 퀘스트의 미션 보상을 받는다. 보상은 서버가 선물함으로 보낸다.
    /// </summary>
    [ActionInfo(RequestType.EventQuestMonthly_GetReward, typeof(ResponseQuestList))]
    public class EventQuestMonthlyGetRewardAction : ActionBase
    {
        public EventQuestMonthlyGetRewardAction(BaseSessionContext context, int missionIdx, string locale)
            : base(context)
        {
            MissionIdx = missionIdx;
            Locale = locale;
        }

        /// <summary>
        /// Index as the client sends it; no range check happens here.
        /// </summary>
        public int MissionIdx { get; set; }
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
