/*
 * Request for the newbie event's completion reward that carries only Locale. Execute only returns
 * RunOnServer, and its ActionInfo names ResponseBase and leaves out the option argument.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// 신규 유저 이벤트를 다 마친 보상을 받는다. 보상은 서버가 선물함으로 보낸다.
    /// </summary>
    [ActionInfo(RequestType.EventNewbie_GetReward, typeof(ResponseBase))]
    public class EventNewbieGetRewardAction : ActionBase
    {
        public EventNewbieGetRewardAction(BaseSessionContext context, string locale)
            : base(context)
        {
            Locale = locale;
        }

        /// <summary>
        /// Passed through unchanged; no format is checked here.
        /// </summary>
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
