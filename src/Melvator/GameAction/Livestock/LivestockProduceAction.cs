/*
 * Starts production on an idle facility. The facility must exist with a non-null, empty Producing
 * list. DataId must name an item whose FacilityId matches the facility's DataId and that lists
 * materials. Once the materials are confirmed and spent, the item id becomes the single Producing
 * entry and ProducingAt is set to now. The gather and instant-complete actions later read those
 * two fields to time the product.
 */
namespace Melvator.GameAction.Livestock
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 먹이(생산품의 재료)를 주어 가축이 생산을 시작한다. 이미 생산품이 있으면 줄 수 없다.
    /// </summary>
    [ActionInfo(RequestType.Livestock_Produce, typeof(ResponseBase), ActionInfoOption.Default)]
    public class LivestockProduceAction : ActionBase
    {
        public LivestockProduceAction(BaseSessionContext context, string objectId, string dataId)
            : base(context)
        {
            ObjectId = objectId;
            DataId = dataId;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;

            FacilityModel facility;
            if (!user.Facility.TryGetValue(ObjectId, out facility))
                return (ResponseBase)ResultType.NotExistsModel;

            // A null list is rejected just like a busy one, so a facility can only produce if it
            // holds an empty list.
            if (facility.Producing == null || facility.Producing.Count > 0)
                return (ResponseBase)ResultType.Invalid;

            ItemData itemData;
            // One check answers NotExistsData for an unknown item, an item that belongs to another
            // facility, and an item without materials.
            if (!ConstData.Instance.Item.TryGetValue(DataId, out itemData) || itemData.FacilityId != facility.DataId ||
                itemData.Materials == null || itemData.Materials.Count <= 0)
                return (ResponseBase)ResultType.NotExistsData;

            // Checking before spending means a shortage leaves the inventory untouched.
            if (!user.CheckMaterials(itemData.Materials))
                return (ResponseBase)ResultType.NotEnoughItem;

            user.SpendMaterials(itemData.Materials, null, null);
            user.EventSpendMaterials(this.GameObject, itemData.Materials);

            facility.Producing.Add(DataId);
            // Only the start time is stored; readiness is derived later as ProducingAt plus the
            // item's ProductionTime.
            facility.ProducingAt = Timer.GetTimestamp();

            user.CheckMission(MissionType.ItemProduce, DataId, 1);

            ResponseBase res = new ResponseBase();
            res.Result = ResultType.OK;
            return res;
        }

        public override ResponseBase ExecuteLocal()
        {
            return Execute();
        }
    }
}
