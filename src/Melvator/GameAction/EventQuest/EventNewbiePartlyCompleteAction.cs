/*
 * Moves the newbie event on by one mission once the current mission is filled. Execute builds the
 * mission list and checks the user's Step and Count against it. It then advances Step and resets
 * Count.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// 신규 유저 이벤트에서 다 채운 미션을 마치고 다음 미션으로 넘어간다.
    /// </summary>
    [ActionInfo(RequestType.EventNewbie_PartlyComplete, typeof(ResponseBase))]
    public class EventNewbiePartlyCompleteAction : ActionBase
    {
        public EventNewbiePartlyCompleteAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            EventNewbieInfo info = Context.User.EventNewbie;
            if (info == null || info.IsCompleted)
            {
                return ResultType.ExceedTimeLimit;
            }

            // Step indexes this list sorted by Id. Example: ids 3, 1, 2 map Step 0, 1, 2 to ids 1,
            // 2, 3.
            List<EventNewbieData> missions = ConstData.Instance.EventNewbie.FindAll(x => x.Type == NewbieDataType.Mission).OrderBy(x => x.Id).ToList();
            // Guards the index below. Once Step reaches the mission count, every later call
            // answers AlreadyCompleted.
            if (info.Step >= missions.Count)
            {
                return ResultType.AlreadyCompleted;
            }
            if (info.Count < missions[info.Step].Count)
            {
                return ResultType.Invalid;
            }

            info.Step++;
            info.Count = 0;
            return ResultType.OK;
        }
    }
}
