/*
 * Buys a fruit tree or bush and places it on the farm. Validation runs in full before anything
 * changes: the facility data must exist with one of the two fruit types, the footprint after
 * rotation must be landable, and CheckBuyFacility must pass. The new model is then positioned and
 * given its first crop through FruitTreeGatherAction.Ripen. After that it gets an object id, is
 * paid for through FacilityBuyAction.BuyProcess and is added to the user's facilities, and the two
 * missions are checked last.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Melvator.GameAction.Facility;

namespace Melvator.GameAction.FruitTree
{
    /// <summary>
    /// 과일나무를 사서 심는다. 심자마자 첫 열매가 자라기 시작한다.
    /// </summary>
    [ActionInfo(RequestType.FruitTree_Buy, typeof(ResponseFacility))]
    public class FruitTreeBuyAction : ActionBase
    {
        public FruitTreeBuyAction(BaseSessionContext context, string dataId, bool rotate, int col, int row)
            : base(context)
        {
            DataId = dataId;
            Rotate = rotate;
            Col = col;
            Row = row;
        }

        public string DataId { get; set; }
        public bool Rotate { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        public override ResponseBase Execute()
        {
            FacilityData data;
            if (!ConstData.Instance.Facility.TryGetValue(DataId, out data) ||
                (data.Type != FacilityType.FruitTree && data.Type != FacilityType.FruitBush))
            {
                return ResultType.NotExistsData;
            }

            UserSchema user = Context.User;
            // Rotation swaps the footprint: data with ColSize 2 and RowSize 3, when rotated,
            // checks an area 3 columns wide and 2 rows high.
            int colSize = Rotate ? data.RowSize : data.ColSize;
            int rowSize = Rotate ? data.ColSize : data.RowSize;
            if (!user.IsLandable(Col, Row, colSize, rowSize, string.Empty, data))
            {
                return ResultType.NotLandable;
            }

            ResultType check = user.CheckBuyFacility(DataId);
            if (check != ResultType.OK)
            {
                return check;
            }

            FacilityModel model = new FacilityModel { DataId = DataId, Rotate = Rotate, CreateAt = Timer.GetTimestamp() };
            model.SetColRow(Col, Row);
            FruitTreeGatherAction.Ripen(model, data);

            ResponseFacility response = new ResponseFacility();
            // The object id is taken before BuyProcess because BuyProcess is given that id; the
            // model joins user.Facility only after the purchase step.
            response.objectId = user.NewFacilityObjectId();
            FacilityBuyAction.BuyProcess(Context, DataId, response.objectId, GameObject);
            user.Facility.Add(response.objectId, model);
            user.CheckMission(MissionType.FacilityCount, DataId);
            user.CheckMission(MissionType.FruitTreeBuy, DataId);

            response.Model = model;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
