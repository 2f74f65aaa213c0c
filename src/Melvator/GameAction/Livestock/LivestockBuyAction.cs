/*
 * Buys a livestock animal and places it in an existing cage. Checks run in order: the livestock
 * data, the owned cage and its data, the cage type and free room, and then CheckBuyFacility. Only
 * after all of them pass is a model created and paid for through FacilityBuyAction.BuyProcess. The
 * model is then linked both ways: model.Cage names the cage and cage.Livestocks lists the new
 * object id.
 */
namespace Melvator.GameAction.Livestock
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.GameAction.Facility;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 가축을 사서 우리에 넣는다. 가축 데이터의 StrParams[0] 이 우리의 DataId 이어야 하고,
    /// 우리 데이터의 IntParams[0] 이 들어갈 수 있는 가축 수이다.
    /// </summary>
    [ActionInfo(RequestType.Livestock_Buy, typeof(ResponseObjectId), ActionInfoOption.Default)]
    public class LivestockBuyAction : ActionBase
    {
        public LivestockBuyAction(BaseSessionContext context, string dataId, string cageObjectId)
            : base(context)
        {
            DataId = dataId;
            CageObjectId = cageObjectId;
        }

        public string DataId { get; set; }
        public string CageObjectId { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;

            FacilityData data;
            if (!ConstData.Instance.Facility.TryGetValue(DataId, out data) || data.Type != FacilityType.Livestock)
                return (ResponseBase)ResultType.NotExistsData;

            FacilityModel cage;
            FacilityData cageData;
            if (!user.Facility.TryGetValue(CageObjectId, out cage) || !ConstData.Instance.Facility.TryGetValue(cage.DataId, out cageData))
                return (ResponseBase)ResultType.NotExistsModel;

            // The cage is full when the count reaches IntParams[0]: with a capacity of 3, a cage
            // holding 2 animals passes and ends at 3, while one holding 3 is rejected.
            if (cage.DataId != data.StrParams[0] || cageData.IntParams[0] <= cage.Livestocks.Count)
                return (ResponseBase)ResultType.NotLandableLivestock;

            ResultType check = user.CheckBuyFacility(DataId);
            if (check != ResultType.OK)
                return (ResponseBase)check;

            ResponseObjectId res = new ResponseObjectId();
            res.objectId = user.NewFacilityObjectId();

            FacilityModel model = new FacilityModel { DataId = DataId, CreateAt = Timer.GetTimestamp(), Cage = CageObjectId };
            // The animal takes the cage's column and row and is activated at creation, with no
            // build step in between.
            model.SetColRow(cage.Col, cage.Row);
            model.Activate();

            FacilityBuyAction.BuyProcess(Context, DataId, res.objectId, GameObject);

            user.Facility.Add(res.objectId, model);
            cage.Livestocks.Add(res.objectId);

            user.CheckMission(MissionType.LivestockCount, DataId);

            res.Result = ResultType.OK;
            return res;
        }

        /// <summary>
        /// ExecuteLocal runs the same Execute, so local and regular execution share one path.
        /// </summary>
        public override ResponseBase ExecuteLocal()
        {
            return Execute();
        }
    }
}
