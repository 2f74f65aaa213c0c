/*
 * Handles the request to collect the oldest finished product from a factory queue. The facility's
 * parallel lists Producing and ProducingFactoryAt act as a queue, and index 0 is the entry
 * collected; both lists must stay the same length, so every removal touches both. All validation
 * and the storage check run before any state changes, so a rejected request leaves the queue,
 * inventory and experience as they were. On success the action moves waiting start times forward,
 * pops the head, grants bonus experience and items, logs the change and advances missions and food
 * totals.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Network;
using Melvator.Model;
using Melvator.Util;

namespace Melvator.GameAction.Factory
{
	[ActionInfo(RequestType.Factory_Gather, typeof(ResponseObjectId))]
    public class FactoryGatherAction : ActionBase
    {
        public FactoryGatherAction(BaseSessionContext context, string objectId) : base(context)
        {
            this.ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            if (this.Context.User.Facility.ContainsKey(this.ObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            var res = new ResponseObjectId();

            var target = this.Context.User.Facility[this.ObjectId];
            if (target.Producing.Count == 0 ||
                target.ProducingFactoryAt.Count == 0)
            {
                return ResultType.Invalid;
            }

            // A count of zero means the head of the queue is still running, so there is nothing to
            // collect yet.
            if (target.GetCompletedCount(this.Context.User) <= 0)
            {
                return ResultType.Invalid;
            }

            var now = Timer.GetTimestamp();
            var elapsed = (int)(now - target.ProducingFactoryAt[0]);

            var productId = target.Producing[0];
            var productData = ConstData.Instance.Item[productId];

            var processTime = target.CalcProductionTime(this.Context.User, productId);

            var warehouseId = string.Empty;
            // Livestock feed yields three units per collection and every other item yields one;
            // the same count is used for the capacity check and for the grant.
            var addCount = productData.Type == ItemType.LivestockFeed ? 3 : 1;
            if (!this.Context.User.CheckEarnItem(productId, addCount, out warehouseId, true))
            {
                res.CapacityFullWarehouseId = warehouseId;
                res.Result = ResultType.FullStorage;
                return res;
            }

            // Entries queued behind a running one share its start time, so when the head leaves
            // they are moved to start at the moment it finished. Example: the head started at 1000
            // with a process time of 60, so a waiting entry also at 1000 becomes 1060, while an
            // entry with a different start is left as it is.
            for (var i = 1; i < target.ProducingFactoryAt.Count; ++i)
            {
                if (target.ProducingFactoryAt[i] == target.ProducingFactoryAt[0])
                {
                    target.ProducingFactoryAt[i] += processTime;
                }
            }

            target.Producing.RemoveAt(0);
            target.ProducingFactoryAt.RemoveAt(0);

            var dataExp = productData.ProductionExp;
            dataExp += Calculator.GetBonusExp(dataExp, target.UpgradeInfo);
            var acquireExp = this.Context.User.EarnExp(dataExp, this.Context, res, false);

            this.Context.User.EventEarnExp(this.GameObject,
                                           dataExp,
                                           acquireExp);

            // The counts before and after the grant are both logged, so the row records the full
            // change.
            var remains = this.Context.User.GetItemCount(productId);
            this.Context.User.EarnItem(productId, addCount, false);
            this.Context.User.EventEarnItem(this.GameObject, productId, addCount);

            var etc = string.Format("Factory:{0} elapsed:{1}",
                                    target.DataId,
                                    elapsed);
            Logger.Instance.WriteRdbChangeItemLog(this.Context,
                                                  productId,
                                                  remains,
                                                  addCount,
                                                  this.Context.User.GetItemCount(productId),
                                                  etc);

            this.Context.User.CheckMission(MissionType.ItemGather, productId, 1);
            this.Context.User.CheckMission(MissionType.ItemRequest, productId, 1);

            if (productData.Type == ItemType.Food)
            {
                this.Context.User.Status.TotalFoods++;
                this.Context.User.CheckMission(MissionType.FoodGather, productId, 1);
            }

            res.Result = ResultType.OK;
            return res;
        }
    }
}
