/*
 * Moves one placed facility into storage by setting IsStored and clearing its position to -1,-1.
 * It checks that the model exists and has static data. The move is allowed for decorations and
 * Melvator facilities, and for factories only when they are on the Second track and idle.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Model;
using Melvator.Data;

namespace Melvator.GameAction.Facility
{
    /// <summary>
    /// 시설물 창고에 넣기
    /// </summary>
    [ActionInfo(RequestType.Facility_Store, typeof (ResponseBase))]
    public class FacilityStoreAction : ActionBase
    {
        public FacilityStoreAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            UserSchema user = Context.User;

            if (!user.Facility.ContainsKey(ObjectId))
            {
                return ResultType.NotExistsModel;
            }

            FacilityModel model = user.Facility[ObjectId];
            // The key can be present with a null value, so this second check also returns
            // NotExistsModel instead of failing on the DataId read.
            if (model == null)
            {
                return ResultType.NotExistsModel;
            }

            FacilityData data;
            if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out data))
            {
                return ResultType.NotExistsData;
            }
            
			// Any other combination is refused with Invalid. Examples are a Second track factory
			// that is still building, or a factory on any other track.
			if (data.Type != FacilityType.Deco && data.Type != FacilityType.Melvator && (data.Type != FacilityType.Factory || data.Track != FactoryTrackType.Second || model.GetBuildState() != FacilityState.Idle))
            {
                return ResultType.Invalid;
            }

            model.IsStored = true;
            model.SetColRow(-1, -1, true);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
