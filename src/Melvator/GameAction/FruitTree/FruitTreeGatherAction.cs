/*
 * Harvests a ripe fruit tree and starts its next crop. Execute checks the model, requires the
 * Complete fruit state and confirms storage room. It then grants the items, their experience and
 * the mission progress, and only after that advances Level and clears the crop. Ripen is the
 * shared step that fills Producing and stamps ProducingAt; the buy and revive actions also call
 * it.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.FruitTree
{
    /// <summary>
    /// 익은 열매를 딴다. 딸 때마다 나무의 Level 이 하나 오르고, 최대 레벨(IntParams 의 개수)에 닿으면 나무가 시든다.
    /// 시들지 않았으면 다음 열매가 바로 자라기 시작한다.
    /// </summary>
    [ActionInfo(RequestType.FruitTree_Gather, typeof(ResponseBase))]
    public class FruitTreeGatherAction : ActionBase
    {
        public FruitTreeGatherAction(BaseSessionContext context, string objectId, string dataId)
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
            FacilityModel model;
            if (string.IsNullOrEmpty(ObjectId) || !user.Facility.TryGetValue(ObjectId, out model) || model.DataId != DataId)
            {
                return ResultType.NotExistsModel;
            }
            if (model.GetFruitTreeState() != FacilityState.Complete)
            {
                return ResultType.Invalid;
            }

            // Ripen adds the same fruit.Id for every entry, so the first entry names the item and
            // the list length gives the amount.
            string itemId = model.Producing[0];
            int count = model.Producing.Count;
            ItemData itemData = ConstData.Instance.Item[itemId];
            ResponseBase response = new ResponseBase();
            string warehouseId;
            // A full warehouse returns before any change, with the blocking warehouse id in the
            // response, so the fruit stays on the tree.
            if (!user.CheckEarnItem(itemId, count, out warehouseId, true))
            {
                response.CapacityFullWarehouseId = warehouseId;
                response.Result = ResultType.FullStorage;
                return response;
            }

            user.EarnItem(itemId, count);
            user.EventEarnItem(GameObject, itemId, count, true);
            // Experience scales with the crop: ProductionExp 5 and 3 fruit give 15.
            int level = user.EarnExp(itemData.ProductionExp * count, Context, response);
            user.EventEarnExp(GameObject, itemData.ProductionExp * count, level);
            user.CheckMission(MissionType.ItemGather, itemId, count);

            model.Level++;
            model.Producing.Clear();
            model.ProducingAt = 0;
            // Once Level reaches the max, Producing stays empty and ProducingAt stays 0; the
            // destroy and revive actions both test for that Level.
            if (model.Level < model.GetFruitTreeMaxLevel())
            {
                Ripen(model, ConstData.Instance.Facility[model.DataId]);
            }

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// 이번 레벨의 열매(그 나무가 맺는 아이템, IntParams[Level] 개, 적어도 하나)를 달고 지금부터 키운다.
        /// </summary>
        public static void Ripen(FacilityModel model, FacilityData data)
        {
            // The fruit is the first item whose FacilityId equals this facility's Id. If none is
            // found, Producing is left empty and ProducingAt is not changed.
            ItemData fruit = ConstData.Instance.Item.Find(x => data.Id.Equals(x.FacilityId));
            if (model.Producing == null)
            {
                model.Producing = new List<string>();
            }
            model.Producing.Clear();
            if (fruit == null)
            {
                return;
            }
            // IntParams is indexed by the current Level. For example, IntParams {3, 0} gives 3
            // fruit at Level 0 and 1 fruit at Level 1, where the Max below raises the 0. At Level
            // 2 the index is out of range, so the count is 1.
            int count = (data.IntParams != null && model.Level < data.IntParams.Count) ? data.IntParams[model.Level] : 1;
            for (int i = 0; i < System.Math.Max(count, 1); i++)
            {
                model.Producing.Add(fruit.Id);
            }
            model.ProducingAt = Timer.GetTimestamp();
        }
    }
}
