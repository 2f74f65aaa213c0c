/*
 * Links a decoration to a factory so that the factory gets a production time reduction, or unlinks
 * the decoration when no factory id is given. The link is stored in both directions: the factory
 * keeps the decoration id and the percent, and the decoration keeps the factory id. Every check
 * runs before any field is written, so a rejected request changes nothing. After the checks, the
 * previously linked factory is cleared, the new one is set and the decoration is pointed at it.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Network;

namespace Melvator.GameAction.Factory
{
	[ActionInfo(RequestType.Factory_SetTimeReduce, typeof(ResponseBase))]
    public class FactorySetTimeReduceAction : ActionBase
    {
        public FactorySetTimeReduceAction(BaseSessionContext context,
                                          string decoObjectId,
                                          string factoryObjectId)
                                          : base(context)
        {
            this.DecoObjectId = decoObjectId;
            this.FactoryObjectId = factoryObjectId;
        }

        public string DecoObjectId { get; set; }
        public string FactoryObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var res = new ResponseBase();

            if (string.IsNullOrEmpty(this.DecoObjectId))
            {
                return ResultType.Invalid;
            }

            if (this.Context.User.Facility.ContainsKey(this.DecoObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }
            if (string.IsNullOrEmpty(this.FactoryObjectId) == false &&
                    this.Context.User.Facility.ContainsKey(this.FactoryObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            var newDecoModel = this.Context.User.Facility[this.DecoObjectId];
            FacilityData newDecoData;
            // A decoration qualifies either as a landmark or as an SRare rank decoration with at
            // least one integer parameter; anything else is reported as missing data.
            if (!ConstData.Instance.Facility.TryGetValue(newDecoModel.DataId, out newDecoData)
                || ((newDecoData.Rank != Deco_Rank.SRare 
                    || newDecoData.IntParams == null || newDecoData.IntParams.Count <= 0) 
                    && newDecoData.DecoType != DecoType.Landmark))
            {
                return ResultType.NotExistsData;
            }

            FacilityModel factory = null;
            if (string.IsNullOrEmpty(this.FactoryObjectId) == false)
            {
                factory = this.Context.User.Facility[this.FactoryObjectId];

                // Only a factory whose production is all finished, or which has nothing queued,
                // can receive the link.
                var completed = factory.GetCompletedCount(this.Context.User);
                var notCompleted = factory.Producing.Count - completed;
                if (notCompleted > 0)
                {
                    return ResultType.NotEmpty;
                }

                FacilityData factoryData;
                // Only a first-track factory takes the link, as the select window lists them; a
                // second-track one is refused only when its data is found.
                if (ConstData.Instance.Facility.TryGetValue(factory.DataId, out factoryData))
                {
                    if (factoryData.Track == Types.FactoryTrackType.Second)
                    {
                        return ResultType.NotFactory;
                    }
                }
            }

            FacilityModel clearTarget = null;
            // The factory that the decoration currently serves must exist and must also have no
            // unfinished production before it can be released.
            if (string.IsNullOrEmpty(newDecoModel.TimeReduceFacilityObjectId) == false)
            {
                if (this.Context.User.Facility.ContainsKey(newDecoModel.TimeReduceFacilityObjectId) == false)
                {
                    return ResultType.NotExistsData;
                }

                clearTarget = this.Context.User.Facility[newDecoModel.TimeReduceFacilityObjectId];
                var completedCount = clearTarget.GetCompletedCount(this.Context.User);
                var notCompletedCount = clearTarget.Producing.Count - completedCount;
                if (notCompletedCount > 0)
                {
                    return ResultType.NotEmpty;
                }
            }

            if (clearTarget != null)
            {
                // Clearing happens before the new link is written, so relinking to the same
                // factory ends with the link set rather than wiped.
                clearTarget.TimeReduceDecoObjectId = string.Empty;
                clearTarget.TimeReduceFacilityObjectId = string.Empty;
                clearTarget.TimeReducePercent = 0;
            }

            if (factory != null)
            {
                if (string.IsNullOrEmpty(factory.TimeReduceDecoObjectId) == false
                    && factory.TimeReduceDecoObjectId != this.DecoObjectId
                    && this.Context.User.Facility.ContainsKey(factory.TimeReduceDecoObjectId))
                {
                    this.Context.User.Facility[factory.TimeReduceDecoObjectId].TimeReduceFacilityObjectId = string.Empty;
                }
                factory.TimeReduceDecoObjectId = this.DecoObjectId;
                factory.TimeReduceFacilityObjectId = string.Empty;
                // The percent is the first integer parameter; a landmark without parameters gives
                // 0.
                factory.TimeReducePercent = (newDecoData.IntParams == null || newDecoData.IntParams.Count <= 0) ? 0 : newDecoData.IntParams[0];
            }

            newDecoModel.TimeReduceDecoObjectId = string.Empty;
            // An empty FactoryObjectId leaves the decoration unlinked.
            newDecoModel.TimeReduceFacilityObjectId = this.FactoryObjectId;
            newDecoModel.TimeReducePercent = 0;

            res.Result = ResultType.OK;
            return res;
        }
    }
}
