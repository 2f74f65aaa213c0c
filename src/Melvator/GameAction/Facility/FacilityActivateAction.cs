/*
 * Switches a finished facility into its active state and grants its construction experience. The
 * ObjectId lookup in the user's facilities comes first. A Level check then lets an already leveled
 * facility through as a success with no change, and a build-state check follows. Only after
 * Activate does the experience go through EarnExp and the event hook.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Facility
{
    /// <summary>
    /// 공사가 끝난 시설물을 가동한다(건설 경험치를 받는다).
    /// </summary>
    [ActionInfo(RequestType.Facility_Activate, typeof (ResponseBase))]
    public class FacilityActivateAction : ActionBase
    {
        public FacilityActivateAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();

            UserSchema user = Context.User;
            Model.FacilityModel facility;
            if (string.IsNullOrEmpty(ObjectId) || !user.Facility.TryGetValue(ObjectId, out facility))
            {
                return ResultType.NotExistsModel;
            }

            // Finished at once: FacilityInstantCompleteAction has activated it and given its exp.
            if (facility.Level > 0)
            {
                response.Result = ResultType.OK;
                return response;
            }

            // Anything not yet Complete, such as a level-0 facility still under construction, is
            // rejected before any state changes.
            if (facility.GetBuildState() != FacilityState.Complete)
            {
                return ResultType.Invalid;
            }

            facility.Activate();

            int increaseExp = user.GetFacilityExp(facility.DataId);
            int realEarnedExp = user.EarnExp(increaseExp, Context, response, false);

            // The event receives both the amount asked for and the value EarnExp returned.
            user.EventEarnExp(GameObject, increaseExp, realEarnedExp);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
