/*
 * Handles the request to queue a new product in a factory. It counts unfinished entries against
 * the slot limit and spends a one-time extra slot when that limit is reached. It then checks that
 * the item belongs to this factory, that the player and factory levels are high enough and that
 * the materials are on hand. Only then does it spend the materials and append a start time and an
 * item id to the parallel queue lists. ExecuteLocal runs the same logic.
 */
using System;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Melvator.Network;

namespace Melvator.GameAction.Factory
{
	[ActionInfo(RequestType.Factory_Produce, typeof(ResponseBase))]
    public class FactoryProduceAction : ActionBase
    {
        public FactoryProduceAction(BaseSessionContext context, string objectId, string dataId) : base(context)
        {
            this.ObjectId = objectId;
            this.DataId = dataId;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }

        public override ResponseBase Execute()
        {
            var schema = this.Context.User;
            var factory = schema.Facility[ObjectId];

            var now = Timer.GetTimestamp();

            var completedRemain = 0;
            var completedCount = factory.GetCompletedCount(schema, out completedRemain);
            var notCompletedCount = factory.Producing.Count - completedCount;

            // Effective slots are the base count plus any upgrade bonus. Example: 2 base slots
            // plus 1 from an upgrade allow 3 unfinished entries; a fourth is accepted only while
            // DisposableSlotCount is above zero.
            var slot = factory.SlotCount;
            if (factory.UpgradeInfo != null)
            {
                slot += factory.UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.IncreaseSlot);
            }
            
            if (notCompletedCount >= slot &&
                factory.DisposableSlotCount <= 0)
            {
                return ResultType.NotEnoughSlotCapacity;
            }

            ItemData data;
            if (!ConstData.Instance.Item.TryGetValue(DataId, out data))
            {
                return ResultType.NotExistsData;
            }

            if (data.FacilityId != factory.DataId ||
                data.UnlockLevel > (int)schema.Info.Level ||
                data.FacilityLevel > factory.Level)
            {
                return ResultType.Invalid;
            }


            if (!schema.CheckMaterials(data.Materials))
                return ResultType.NotEnoughItem;

            #region 슬롯 컨슘
            // The extra slot is taken only after every check has passed, so a rejected request
            // never uses it up.
            if(notCompletedCount >= slot)
                factory.DisposableSlotCount -= 1;
            #endregion

            schema.SpendMaterials(data.Materials,
                                  this.Context,
                                  "factory_produce");

            schema.EventSpendMaterials(GameObject, data.Materials);

            // The start time is computed before the item id is added, because GetProducingAt reads
            // the current last entry of the queue.
            factory.ProducingFactoryAt.Add(GetProducingAt(completedRemain,
                                                          now,
                                                          factory));

            factory.Producing.Add(DataId);
            
            schema.CheckMission(MissionType.ItemProduce, DataId, 1);

            return ResultType.OK;
        }

        public override ResponseBase ExecuteLocal()
        {
            return this.Execute();
        }

        /// <summary>
        /// Returns now when the remaining time reported by GetCompletedCount is zero; otherwise it
        /// returns the last queued start time, which FactoryGatherAction later moves forward when
        /// the entry ahead finishes. A length mismatch between the lists is only logged, and an
        /// empty list gives 0 from LastOrDefault, which falls back to now.
        /// </summary>
        private long GetProducingAt(int remains, long now, Melvator.Model.FacilityModel factory)
        {
            if (remains == 0)
            {
                return now;
            }

            if (factory.ProducingFactoryAt == null)
            {
                Logger.Instance.LogWarningFormat("GetProducingAt", "factory.ProducingFactoryAt null");
                return now;
            }

            if(factory.Producing.Count != factory.ProducingFactoryAt.Count)
            {
                Logger.Instance.LogWarningFormat("GetProducingAt", "factory.ProducingFactoryAt Count {0} {1}", factory.Producing.Count, factory.ProducingFactoryAt.Count);
            }

            var last = factory.ProducingFactoryAt.LastOrDefault();
            if (last != 0)
            {
                return last;
            }

            return now;
        }
    }
}
