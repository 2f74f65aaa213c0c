/*
 * Handles harvesting a field, which always yields two units of its crop. After the ripeness and
 * storage checks it grants the crop and experience, empties the field, raises the daily gather
 * count and the lifetime crop total, and advances missions. It may also award one expansion
 * material, chosen using the crop's production time. ExecuteLocal repeats only the grant, the
 * experience, the reset and the counters, without validation, missions or the material award.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Helper;
using Melvator.Network;
using Melvator.Util;

namespace Melvator.GameAction.Field
{
	[ActionInfo(RequestType.Field_Gather, typeof(ResponseExpandMaterial))]
    public class FieldGatherAction : ActionBase
    {
        public FieldGatherAction(BaseSessionContext context, string objectId) : base(context)
        {
            this.ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var res = new ResponseExpandMaterial();
            var schema = this.Context.User;
            Melvator.Model.FacilityModel fieldSlot;
            if (!schema.Facility.TryGetValue(this.ObjectId, out fieldSlot))
            {
                return ResultType.NotExistsModel;
            }

            // Only index 0 is harvested and the whole list is cleared afterwards; a null or empty
            // list means there is nothing to harvest.
            if (fieldSlot.Producing == null || fieldSlot.Producing.Count <= 0)
            {
                return ResultType.Invalid;
            }

            var productId = fieldSlot.Producing[0];
            Melvator.Data.ItemData itemData;
            if(!ConstData.Instance.Item.TryGetValue(productId, out itemData))
            {
                return ResultType.NotExistsData;
            }

            // 네트워크 지연만큼은 일찍 거두어도 된다.
            if (fieldSlot.ProducingAt + itemData.ProductionTime - Define.NetworkToleranceSeconds > Timer.GetTimestamp())
            {
                return ResultType.Invalid;
            }

            var warehouseId = string.Empty;
            // Capacity is checked for the same two units granted below; when storage is full, the
            // response names the warehouse and nothing changes.
            if (!schema.CheckEarnItem(productId, 2, out warehouseId, true))
            {
                res.CapacityFullWarehouseId = warehouseId;
                res.Result = ResultType.FullStorage;
                return res;
            }

            // 수확
            schema.EarnItem(productId, 2, false);

            var acquireExp = schema.EarnExp(itemData.ProductionExp,
                                            this.Context,
                                            res,
                                            false);
            // The experience event is sent only when experience was actually gained, and it passes
            // 0 as the base value.
            if (acquireExp > 0)
            {
                schema.EventEarnExp(this.GameObject,
                                    0,
                                    acquireExp);
            }


            // Clearing the list and zeroing ProducingAt return the field to the empty state that
            // the check above rejects.
            fieldSlot.Producing.Clear();
            fieldSlot.ProducingAt = 0;

            // The daily count is raised before the expansion material helper receives the schema,
            // so the helper and the log line both see a count that includes this harvest.
            schema.GatherCountOnToday++;

            schema.Status.TotalCrops += 2;

            schema.CheckMission(MissionType.ItemGather, productId, 1);
            // ItemGather advances by one per harvest, while FieldGather and ItemRequest advance by
            // the two units gathered.
            schema.CheckMission(MissionType.FieldGather,
                                   productId,
                                   2);

            schema.CheckMission(MissionType.ItemRequest,
                                   productId,
                                   2);
            
            //EXPAND//소량 재료 지급
            var expandId = ExpandMaterialHelper.GetExpandMaterialBasic(schema,itemData.ProductionTime);
            
            
            res.ExpandMaterialId = expandId;
            // A null or empty id means no material was awarded this time; the response still
            // carries whatever value the helper returned.
            if(!string.IsNullOrEmpty(expandId))
            {
                var remains = schema.GetItemCount(expandId);
                schema.EarnItem(expandId,
                    1, true);
                var etc = string.Format("TT:{0} PT:{1} GC:{2} Today:{3}",
                    schema.EarnExpandMaterialTotalTimeValue,
                    itemData.ProductionTime,
                    schema.GatherCountOnToday,
                    schema.EarnExpandMaterialCountOnToday);
                Melvator.Log.Logger.Instance.WriteRdbChangeMaterialLog(this.Context,
                    expandId,
                    remains,
                    1,
                    schema.GetItemCount(expandId),
                    etc);
            }


            res.Result = ResultType.OK;
            return res;
        }

        public override ResponseBase ExecuteLocal()
        {
            // The local path assumes that the field exists and holds a crop, and it skips the
            // storage check, the missions and the expansion material.
            var res = new ResponseExpandMaterial();
            var schema = this.Context.User;
            var fieldSlot = schema.Facility[this.ObjectId];

            var productId = fieldSlot.Producing[0];
            var itemData = ConstData.Instance.Item[productId];
            schema.EarnItem(productId, 2, false);

            var acquireExp = schema.EarnExp(itemData.ProductionExp,
                                            this.Context,
                                            res,
                                            false);
            if (acquireExp > 0)
            {
                schema.EventEarnExp(this.GameObject,
                                    0,
                                    acquireExp);
            }

            fieldSlot.Producing.Clear();
            fieldSlot.ProducingAt = 0;

            schema.GatherCountOnToday++;

            schema.Status.TotalCrops += 2;

            res.Result = ResultType.OK;
            return res;
        }
    }
}
