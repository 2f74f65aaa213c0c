/*
 * Handles the request to finish a factory's next pending product at once for premium currency. It
 * finds the first unfinished entry in the parallel Producing and ProducingFactoryAt lists and
 * prices its remaining time. Storage is checked before any charge, so a full warehouse never costs
 * currency; after that it grants the item, experience and mission progress. Entries queued after
 * the rushed one restart from the current time and the rushed entry is removed, which leaves
 * already finished entries at the front for a normal gather.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Network;
using Melvator.Util;
using Melvator.Log;

namespace Melvator.GameAction.Factory
{
	[ActionInfo(RequestType.Factory_InstantComplete, typeof(ResponseBase))]
    public class FactoryInstanceCompleteAction : ActionBase
    {
        public FactoryInstanceCompleteAction(BaseSessionContext context, string objectId, int clientRemains) : base(context)
        {
            this.ObjectId = objectId;
            this.ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            var res = new ResponseBase();

            var schema = this.Context.User;
            if (schema.Facility.ContainsKey(this.ObjectId) == false)
            {
                return ResultType.Invalid;
            }

            var factory = schema.Facility[this.ObjectId];

            FacilityData facilityData;
            if (!ConstData.Instance.Facility.TryGetValue(factory.DataId, out facilityData))
            {
                return ResultType.NotExistsData;
            }

            if (factory.Producing.Count == 0)
            {
                return ResultType.Invalid;
            }

            // 완료된 아이템 갯수
            var genTimeRemain = 0;
            var completedCount = factory.GetCompletedCount(schema, out genTimeRemain);
            // Finished entries sit at the front, so the count is also the index of the first
            // unfinished entry; when everything is finished, the index is clamped to the last
            // entry so it stays inside the list. Example: three queued with one finished gives
            // index 1, and three queued with three finished gives index 2.
            if (completedCount >= factory.Producing.Count)
            {
                completedCount = factory.Producing.Count - 1;
            }

            var productId = factory.Producing[completedCount];
            var itemData = ConstData.Instance.Item[productId];

            var warehouseId = string.Empty;
            var addCount = itemData.Type == ItemType.LivestockFeed ? 3 : 1;
            if (!schema.CheckEarnItem(productId, addCount, out warehouseId, true))
            {
                res.CapacityFullWarehouseId = warehouseId;
                res.Result = ResultType.FullStorage;
                return res;
            }

            var isSecondTrack = facilityData.Track == FactoryTrackType.Second;
            // The factor comes from settings and falls back to 2 when none is configured; whether
            // the factory runs on the second track is passed along to the price calculation.
            var cashFactor = SettingData.GetSettingValueAsFloat("ProduceInstanceCompletePriceFactor", 2F);

            // 남은 시간 축약 비용
            var cash = Calculator.TimeToCashValue(
                genTimeRemain,
                isSecondTrack,
                cashFactor);

            // A zero price skips both the charge and the currency event; a failed charge returns
            // before any item, experience or queue change.
            if (cash > 0)
            {
                if (CashHelper.GetHelper().SpendCash(this.Context,
                                                     cash,
                                                     CashHelper.CashSpendType.FACTORY_INST_COMP,
                                                     productId) == false)
                {
                    return ResultType.NotEnoughCash;
                }

                schema.EventSpendCurrency(this.GameObject,
                                          "10200000",
                                          cash);
            }

            var remains = schema.GetItemCount(productId);
            schema.EarnItem(productId, addCount, false);
            schema.EventEarnItem(this.GameObject, productId, addCount);

            var now = Timer.GetTimestamp();
            // Elapsed time is measured from the head of the queue, which is the rushed entry only
            // when nothing had finished before it.
            var elapsed = (int)(now - factory.ProducingFactoryAt[0]);

            var etc = string.Format("Factory:{0} elapsed:{1} cash:{2}",
                                    factory.DataId,
                                    elapsed,
                                    cash);
            Logger.Instance.WriteRdbChangeItemLog(this.Context,
                                                  productId,
                                                  remains,
                                                  addCount,
                                                  schema.GetItemCount(productId),
                                                  etc);

            var dataExp = itemData.ProductionExp;
            dataExp += Calculator.GetBonusExp(dataExp, factory.UpgradeInfo);

            var acquireExp = schema.EarnExp(dataExp, this.Context, res, false);

            schema.EventEarnExp(this.GameObject,
                                dataExp,
                                acquireExp);

            schema.CheckMission(MissionType.ItemGather, productId, 1);
            schema.CheckMission(MissionType.ItemRequest, productId, 1);
            if (itemData.Type == ItemType.Food)
            {
                schema.Status.TotalFoods++;
                schema.CheckMission(MissionType.FoodGather,
                                       productId,
                                       1);
            }

            // 현재 완료된 시간까지 후속 생산품 업데이트

            for (var i = completedCount + 1; i < factory.ProducingFactoryAt.Count; ++i)
            {
                // Every entry after the rushed one restarts at now, so the next entry begins
                // counting its full production time from this moment. Example: when index 1 is
                // rushed in a queue of three, entry 2 gets now as its start, and then entry 1 is
                // removed.
                factory.ProducingFactoryAt[i] = now;
            }

            // Both lists lose the same index so they stay aligned; the finished entries in front
            // of it stay in place for a normal gather.
            factory.Producing.RemoveAt(completedCount);
            factory.ProducingFactoryAt.RemoveAt(completedCount);

            res.Result = ResultType.OK;
            return res;
        }
    }
}
