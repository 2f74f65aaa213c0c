/*
 * Places one of the user's facilities at Col/Row with an optional rotation, either moving it on
 * the map or taking it out of storage. Execute first validates the request's DataId and ObjectId,
 * then reads the static FacilityData for the model's own DataId. Stored facilities get decoration
 * and green-point checks, the Melvator type gets a count cap, and every other type gets a
 * footprint check through user.IsLandable. Only after every check passes does it write the
 * position, rotation and stored flag, and count a DecoMove mission for decorations.
 */
using System;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Facility
{
    /// <summary>
    /// 시설물 배치
    /// </summary>
    [ActionInfo(RequestType.Facility_Land, typeof (ResponseBase))]
    public class FacilityLandAction : Melvator.GameAction.ActionBase
    {
        public FacilityLandAction(BaseSessionContext context, string objectId, string dataId, bool rotate, int col, int row,
            HashSet<string> exceptObjectId = null) : base(context)
        {
            ObjectId = objectId;
            DataId = dataId;
            Rotate = rotate;
            Col = col;
            Row = row;
            ExceptObjectId = exceptObjectId;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public bool Rotate { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        /// <summary>
        /// 근접 오브젝트 체크시 제외할 오브젝트
        /// </summary>
        public HashSet<string> ExceptObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            UserSchema user = Context.User;

            // 1. 예외 처리
            if (DataId == null)
            {
                Logger.Instance.LogWarningFormat("FacilityLandAction", "DataId user: {0} obj: {1} data: {2} more: {3} {4} {5}", user,
                    ObjectId, DataId, Rotate, Col, Row);
                return Types.ResultType.Invalid;
            }

            if (!ConstData.Instance.Facility.ContainsKey(DataId))
            {
                Logger.Instance.LogErrorFormat("FacilityLandAction", "ConstData user: {0} obj: {1} data: {2} more: {3} {4} {5}", user,
                    ObjectId, DataId, Rotate, Col, Row);
                return Types.ResultType.NotExistsData;
            }

            if (!user.Facility.ContainsKey(ObjectId))
            {
                Logger.Instance.LogErrorFormat("FacilityLandAction", "user.Facility user: {0} obj: {1} data: {2} more: {3} {4} {5}", user,
                    ObjectId, DataId, Rotate, Col, Row);
                return ResultType.NeedSync;
            }

            Model.FacilityModel model = user.Facility[ObjectId];
            FacilityData data;
            // Static data is read by the model's DataId, not the request's DataId, so the rules
            // below follow the facility the user actually owns.
            if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out data))
            {
                return ResultType.NotExistsData;
            }

            // 창고에 보관된 시설물 배치 조건 체크
            if (model.IsStored)
            {
                if (data.Type == FacilityType.Deco)
                {
                    ResultType ret = FacilityBuyAction.CheckDecoLandable(Context, data.DecoType);
                    if (ret != ResultType.OK)
                    {
                        return ret;
                    }
                }

                // A negative GreenPoint is a cost that the gap between remainMileage and
                // currentMileage from GetDP must cover. For example, GreenPoint -30 with values
                // 100 and 80 leaves only 20, so the placement is refused.
                if (data.GreenPoint < 0)
                {
                    int remainMileage;
                    int currentMileage;
                    Context.User.GetDP(out remainMileage, out currentMileage);

                    if (remainMileage - currentMileage < Math.Abs(data.GreenPoint))
                    {
                        return ResultType.NotEnoughGreenPoint;
                    }
                }
            }

            // 큐루톤은 10개 제한
            if (data.Type == FacilityType.Melvator)
            {
                int melvatorCount = 0;
                FacilityData tempData;

                foreach (var kv in user.Facility)
                {
                    // The facility being placed is skipped, so moving an already placed Melvator
                    // does not count against its own limit.
                    if (kv.Key == ObjectId)
                    {
                        continue;
                    }

                    Model.FacilityModel m = kv.Value;

                    if (!ConstData.Instance.Facility.TryGetValue(m.DataId, out tempData)
                        || tempData.Type != FacilityType.Melvator
                        || m.IsStored)
                    {
                        continue;
                    }

                    melvatorCount++;
                }

                // The cap comes from setting MelvatorMaxCount, or 10 if it is absent. With 10
                // other placed Melvators the check 10 >= 10 refuses the new one.
                int maxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);
                if (melvatorCount >= maxCount)
                {
                    return ResultType.MelvatorMaxLimit;
                }
            }

            // Melvator facilities are placed without the IsLandable footprint check.
            if (data.Type != FacilityType.Melvator)
            {
                int checkColSize = data.ColSize;
                int checkRowSize = data.RowSize;

                // Rotation swaps width and height, so a 2x3 footprint is checked as 3x2.
                if (Rotate)
                {
                    checkColSize = data.RowSize;
                    checkRowSize = data.ColSize;
                }

                if (!user.IsLandable(Col, Row, checkColSize, checkRowSize, ObjectId, ExceptObjectId, data))
                {
                    return Types.ResultType.NotLandable;
                }
            }

            // 2. 처리
            model.SetColRow(Col, Row, true);
            model.Rotate = Rotate;
            model.IsStored = false;

            if (data.Type == FacilityType.Deco)
            {
                user.CheckMission(MissionType.DecoMove, model.DataId, 1);
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
