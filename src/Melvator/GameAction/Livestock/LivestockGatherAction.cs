/*
 * Harvests the one finished product of a livestock facility. It looks up the facility and the
 * product's item data, and refuses until the production time has passed, allowing early gathering
 * within the network tolerance. It then checks warehouse room, grants the item and its production
 * exp, and empties Producing and ProducingAt. That empty state is what LivestockProduceAction
 * needs before it accepts new feed. ExecuteLocal runs the same logic.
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
    /// 다 만든 생산품 하나를 창고에 넣고 경험치를 받는다. 가축은 다시 먹이를 기다린다.
    /// </summary>
    [ActionInfo(RequestType.Livestock_Gather, typeof(ResponseBase), ActionInfoOption.Default)]
    public class LivestockGatherAction : ActionBase
    {
        public LivestockGatherAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase res = new ResponseBase();
            UserSchema user = Context.User;

            FacilityModel facility;
            if (!user.Facility.TryGetValue(ObjectId, out facility))
                return (ResponseBase)ResultType.NotExistsModel;

            if (facility.Producing == null || facility.Producing.Count <= 0)
                return (ResponseBase)ResultType.Invalid;

            // Only the first Producing entry is read; LivestockProduceAction adds exactly one.
            string productId = facility.Producing[0];
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(productId, out itemData))
                return (ResponseBase)ResultType.NotExistsData;

            // 네트워크 지연만큼은 일찍 거두어도 된다.
            if (facility.ProducingAt + itemData.ProductionTime - Define.NetworkToleranceSeconds > Timer.GetTimestamp())
                return (ResponseBase)ResultType.Invalid;

            // Getting here means the product is ready: with ProducingAt 1000 and ProductionTime
            // 300, the check above passes from timestamp 1300 minus
            // Define.NetworkToleranceSeconds.
            string warehouseId;
            // Room is checked before anything changes, so a full warehouse leaves the facility,
            // items and exp as they were, and the product can be gathered later.
            if (!user.CheckEarnItem(productId, 1, out warehouseId))
            {
                res.CapacityFullWarehouseId = warehouseId;
                res.Result = ResultType.FullStorage;
                return res;
            }

            user.EarnItem(productId, 1);
            // EarnExp also receives the response, and the value it returns is passed to the exp
            // event as the level.
            int level = user.EarnExp(itemData.ProductionExp, this.Context, res, false);
            user.EventEarnExp(this.GameObject, itemData.ProductionExp, level);

            // The list is cleared rather than set to null, because LivestockProduceAction rejects
            // a null Producing but accepts an empty one.
            facility.Producing.Clear();
            facility.ProducingAt = 0;

            user.CheckMission(MissionType.ItemGather, productId, 1);

            res.Result = ResultType.OK;
            return res;
        }

        public override ResponseBase ExecuteLocal()
        {
            return Execute();
        }
    }
}
