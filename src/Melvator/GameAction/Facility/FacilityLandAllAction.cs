/*
 * Moves several already placed facilities at once, in two passes. The first pass validates every
 * entry and rejects the whole request on the first failure, so no facility moves unless all are
 * valid. The second pass writes the positions and counts DecoMove missions. Besides checking each
 * entry against the current map with user.IsLandable, the first pass rejects overlaps among the
 * entries themselves, because no position is written until the second pass.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Struct;

namespace Melvator.GameAction.Facility
{
    [ActionInfo(RequestType.Facility_LandAll, typeof (ResponseBase))]
    public class FacilityLandAllAction : ActionBase
    {
        public FacilityLandAllAction(BaseSessionContext context, List<FacilityLandInfo> info, HashSet<string> exceptObjectId)
            : base(context)
        {
            Info = info;
            ExceptObjectId = exceptObjectId;
        }

        public List<FacilityLandInfo> Info { get; set; }
        /// <summary>
        /// 근접 오브젝트 체크시 제외할 오브젝트
        /// </summary>
        public HashSet<string> ExceptObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            UserSchema user = Context.User;

            // 1. 예외 처리
            var placed = new List<int[]>();
            for (int i = 0; i < Info.Count; i++)
            {
                string dataId = Info[i].DataId;

                if (dataId == null)
                {
                    Logger.Instance.LogWarningFormat("FacilityLandAction", "DataId user: {0} obj: {1} data: {2} more: {3} {4} {5}", user,
                        Info[i].ObjectId, dataId, Info[i].Rotate, Info[i].Col, Info[i].Row);
                    return Types.ResultType.Invalid;
                }
                
                FacilityData data;

                if (!ConstData.Instance.Facility.TryGetValue(dataId, out data))
                {
                    Logger.Instance.LogErrorFormat("FacilityLandAction", "ConstData user: {0} obj: {1} data: {2} more: {3} {4} {5}", user,
                        Info[i].ObjectId, dataId, Info[i].Rotate, Info[i].Col, Info[i].Row);
                    return Types.ResultType.NotExistsData;
                }

                if (!user.Facility.ContainsKey(Info[i].ObjectId))
                {
                    Logger.Instance.LogErrorFormat("FacilityLandAction", "ObjectId user: {0} obj: {1} data: {2} more: {3} {4} {5}", user,
                        Info[i].ObjectId, dataId, Info[i].Rotate, Info[i].Col, Info[i].Row);
                    return Types.ResultType.NotExistsModel;
                }

                // A stored facility comes out only through FacilityLandAction, which checks its limits.
                if (user.Facility[Info[i].ObjectId].DataId != dataId || user.Facility[Info[i].ObjectId].IsStored)
                {
                    return Types.ResultType.Invalid;
                }

                FacilityData d = ConstData.Instance.Facility[dataId];

                var colSize = d.ColSize;
                var rowSize = d.RowSize;

                if (Info[i].Rotate)
                {
                    colSize = d.RowSize;
                    rowSize = d.ColSize;
                }

                if (!user.IsLandable(Info[i].Col, Info[i].Row, colSize, rowSize, Info[i].ObjectId, ExceptObjectId, data))
                {
                    return Types.ResultType.NotLandable;
                }

                // A floor may lie under a decoration, bush, tree or treasure; livestock, workers
                // and obstacles take no cells.
                int layer = d.Type == FacilityType.Livestock || d.Type == FacilityType.Melvator || d.Type == FacilityType.Obstacle ? -1
                    : d.DecoType == DecoType.Floor ? 1
                    : d.Type == FacilityType.Deco || d.Type == FacilityType.FruitBush || d.Type == FacilityType.FruitTree || d.Type == FacilityType.Treasure ? 2 : 0;
                // Layers are -1 for types that take no cells, 1 for floors, 2 for decorations,
                // bushes, trees and treasure, and 0 for the rest. Two entries clash when both
                // layers are non-negative, their sum is not 3, and their rectangles overlap on
                // both axes. So a floor under a tree (1+2) passes, while two floors (1+1) or a
                // floor and a layer 0 facility clash. For the axes, Col 4 width 2 and Col 5 width
                // 3 overlap because 4 < 8 and 5 < 6.
                for (int j = 0; j < placed.Count; j++)
                {
                    int[] p = placed[j];
                    if (layer >= 0 && p[4] >= 0 && layer + p[4] != 3 &&
                        Info[i].Col < p[0] + p[2] && p[0] < Info[i].Col + colSize &&
                        Info[i].Row < p[1] + p[3] && p[1] < Info[i].Row + rowSize)
                    {
                        return Types.ResultType.NotLandable;
                    }
                }
                // Entries with layer -1 are still added, but they never match, since the test
                // requires both layers to be non-negative.
                placed.Add(new int[] { Info[i].Col, Info[i].Row, colSize, rowSize, layer });
            }

            // 2. 처리
            for (int i = 0; i < Info.Count; i++)
            {
                // The first pass has already proved that every ObjectId exists and is not stored,
                // so this direct indexing finds each model.
                Model.FacilityModel model = user.Facility[Info[i].ObjectId];

                model.SetColRow(Info[i].Col, Info[i].Row, false);
                model.Rotate = Info[i].Rotate;
                model.IsStored = false;

                FacilityData data = ConstData.Instance.Facility[Info[i].DataId];

                if (data.Type == FacilityType.Deco)
                {
					user.CheckMission(MissionType.DecoMove, model.DataId, 1);
                }
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
