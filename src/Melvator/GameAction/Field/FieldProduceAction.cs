/*
 * Starts producing one item in a user's facility by consuming its materials. Execute checks that
 * the facility exists, that its Producing list is non-null and empty, and that the item row has
 * materials. Unless IsFreeCrop is set, it also checks the user's holdings. It then spends the
 * materials, queues DataId, stamps ProducingAt with the current timestamp and advances the
 * ItemProduce mission. ExecuteLocal makes the same spend and queue changes with no checks and no
 * mission step.
 */
namespace Melvator.GameAction.Field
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

    [ActionInfo(RequestType.Field_Produce,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class FieldProduceAction : ActionBase
    {
        public FieldProduceAction(BaseSessionContext context,
          string objectId, string dataId, bool isFreeCrop)
          : base(context)
        {
            ObjectId = objectId;
            DataId = dataId;
            IsFreeCrop = isFreeCrop;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public bool IsFreeCrop { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase res = new ResponseBase();
            UserSchema user = Context.User;

            FacilityModel facility;
            if (!user.Facility.TryGetValue(ObjectId, out facility))
                return (ResponseBase)ResultType.NotExistsModel;

            // 생산 중이면 생산 명령을 내릴 수 없음
            if (facility.Producing == null || facility.Producing.Count > 0)
                return (ResponseBase)ResultType.Invalid;

            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(DataId, out itemData) ||
                itemData.Materials == null || itemData.Materials.Count <= 0)
                return (ResponseBase)ResultType.NotExistsData;

            // IsFreeCrop skips only this holdings check; the spend and its event below run in both
            // cases.
            if (!IsFreeCrop && !user.CheckMaterials(itemData.Materials))
                return (ResponseBase)ResultType.NotEnoughItem;

            user.SpendMaterials(itemData.Materials, null, null);
            user.EventSpendMaterials(this.GameObject, itemData.Materials);

            facility.Producing.Add(DataId);
            // ProducingAt is the start time to which FieldInstanceCompleteAction adds
            // ProductionTime when it works out the time left.
            facility.ProducingAt = Timer.GetTimestamp();

            // 임무
            user.CheckMission(MissionType.ItemProduce, DataId, 1);

            res.Result = ResultType.OK;
            return res;
        }

        /// <summary>
        /// Uses indexers instead of TryGetValue and returns OK without checking holdings or whether
        /// the facility is already producing.
        /// </summary>
        public override ResponseBase ExecuteLocal()
        {
            ResponseBase res = new ResponseBase();
            UserSchema user = Context.User;

            ItemData itemData = ConstData.Instance.Item[DataId];

            user.SpendMaterials(itemData.Materials, null, null);
            user.EventSpendMaterials(this.GameObject, itemData.Materials);

            FacilityModel facility = user.Facility[ObjectId];

            facility.ProducingAt = Timer.GetTimestamp();
            facility.Producing.Add(DataId);

            res.Result = ResultType.OK;

            return res;
        }
    }
}
