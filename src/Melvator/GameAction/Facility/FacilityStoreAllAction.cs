/*
 * Moves decorations into storage in bulk, setting IsStored and clearing the position to -1,-1 for
 * each one. With a null ObjectIds it sweeps every placed decoration the user owns. With a list it
 * stores exactly those ids, but first checks that each one is a decoration. A single
 * non-decoration rejects the whole list before anything changes.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Facility
{
    [ActionInfo(RequestType.Facility_StoreAll, typeof (ResponseBase))]
    public class FacilityStoreAllAction : ActionBase
    {
        public FacilityStoreAllAction(BaseSessionContext context, List<string> objectIds)
            : base(context)
        {
            ObjectIds = objectIds;
        }

        public List<string> ObjectIds { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            UserSchema user = Context.User;

            // ObjectIds == null 이면 Deco 타입만 Store 합니다.
            if (ObjectIds == null)
            {
                foreach (var m in user.Facility)
                {
                    FacilityData d;
                    Model.FacilityModel model = m.Value;
                    if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out d) ||
                        d.Type != FacilityType.Deco || model.IsStored)
                    {
                        continue;
                    }

                    // During the sweep, SRare decorations and landmarks that have a
                    // TimeReduceFacilityObjectId set stay in place. All other decorations are
                    // stored whatever that field holds.
                    if (d.Rank == Deco_Rank.SRare || d.DecoType == DecoType.Landmark)
                    {
                        if (!string.IsNullOrEmpty(model.TimeReduceFacilityObjectId))
                        {
                            continue;
                        }
                    }
                    model.IsStored = true;
                    model.SetColRow(-1, -1, true);        
                }
            }
            else
            {
                for (int i = 0; i < ObjectIds.Count; i++)
                {
                    Model.FacilityModel model = user.Facility[ObjectIds[i]];
                    FacilityData data = ConstData.Instance.Facility[model.DataId];

                    if (data.Type != FacilityType.Deco)
                    {
                        return ResultType.Invalid;
                    }
                }

                // Storing happens in a separate loop so that validation fails before any model is
                // touched. Ids that are already stored are stored again without error.
                for (int i = 0; i < ObjectIds.Count; i++)
                {
                    Model.FacilityModel model = user.Facility[ObjectIds[i]];
                    model.IsStored = true;
                    model.SetColRow(-1, -1, true);
                }
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
