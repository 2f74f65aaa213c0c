/*
 * Raises a warehouse by one level in several steps. It rejects warehouses at the level cap, then
 * finds the WarehouseSetting row for this facility id and current level. Every listed material is
 * checked first and only spent if all are held in the needed counts, so a shortage leaves nothing
 * spent. It then increments the warehouse level and a facility with the same id, reports the
 * mission, and writes per-material and expansion logs.
 */
using System.Linq;
using System.Text;
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Data;
using Melvator.Log;
using Melvator.Types;

namespace Melvator.GameAction.Warehouse
{
    [ActionInfoAttribute(
        type: RequestType.Warehouse_Expand,
        responseType: typeof(ResponseBase)
        )]
    public class WarehouseExpandAction : ActionBase
    {
        /// <summary>
        ///  확장이 필요한 DataId
        /// </summary>
        public string DataId { get; set; }

        /// <summary>
        /// 창고 확장
        /// </summary>
        /// <param name="context"> Context</param>
        /// <param name="dataId"> 창고 Id</param>
        public WarehouseExpandAction(Context.BaseSessionContext context, string dataId) : base(context)
        {
            DataId = dataId;
        }

        /// <summary>
        /// 창고 확장
        /// </summary>
        /// <returns>창고 확장 결과</returns>
        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = Context.User;

            // The warehouse is looked up by DataId through the Warehouse indexer, with no
            // existence check before its fields are read.
            WarehouseModel warehouse = user.Warehouse[DataId];

            int warehouseLimitLevel = Data.SettingData.GetSettingValueAsInteger("WareHouseLimit", 12);
            // With the default setting of 12, a warehouse already at level 12 or above is
            // rejected.
            if(warehouse.Level >= warehouseLimitLevel)
            {
                return ResultType.Invalid;
            }

            // The row is matched on the current level before it is incremented, so the row for
            // level N describes the upgrade from N to N+1.
            WarehouseSettingData warehouseSettingInfo = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == DataId && x.Level == warehouse.Level);
            if (warehouseSettingInfo == null || warehouseSettingInfo.UpgradeMaterialIds == null || warehouseSettingInfo.UpgradeMaterialCount == null)
            {
                return ResultType.NotExistsData;
            }

            // The total of all stored counts is taken before any material is spent and is used
            // only in the final expansion log.
            int totalItemCount = warehouse.Storage.Sum(x => x.Value);

            // 요구하는 재료 체크
            for (int i = 0, count = warehouseSettingInfo.UpgradeMaterialIds.Count; i < count; i++)
            {
                string dataId = warehouseSettingInfo.UpgradeMaterialIds[i];
                // UpgradeMaterialCount is read at the same index as UpgradeMaterialIds, so the two
                // lists pair up by position. Despite its name, level holds the required count.
                int level = warehouseSettingInfo.UpgradeMaterialCount[i];

                int itemCount = user.GetItemCount(dataId);

                if (level > itemCount)
                {
                    return ResultType.NotEnoughItem;
                }
            }

            // 재료 소비
            for (int i = 0, count = warehouseSettingInfo.UpgradeMaterialIds.Count; i < count; i++)
            {
                string dataId = warehouseSettingInfo.UpgradeMaterialIds[i];
                int spendCount = warehouseSettingInfo.UpgradeMaterialCount[i];

                user.SpendItem(dataId, spendCount);
                user.EventSpendItem(GameObject, dataId, spendCount);
            }

            warehouse.Level++;

            // 닷과의 연동 요구.
            FacilityModel facility;
            // A facility sharing the warehouse's id is raised as well, keeping its level in step
            // with the warehouse.
            if (user.IsFacilityExist(DataId, out facility))
            {
                facility.Level++;
            }

            // The mission is reported once per successful expansion.
            user.CheckMission(Types.MissionType.WarehouseExpand, DataId, 1);

            //==========로그==========
            StringBuilder sb = new StringBuilder();

            // 소비 재료 수량.
            string whDataObj = string.Format("Warehouse {0} {1}", DataId, warehouse.Level);

            // This logging loop runs after spending, so counts read here are post-spend values.
            for (int i = 0, count = warehouseSettingInfo.UpgradeMaterialIds.Count; i < count; i++)
            {
                string dataId = warehouseSettingInfo.UpgradeMaterialIds[i];
                int spendCount = warehouseSettingInfo.UpgradeMaterialCount[i];

                // 소비한 재료와 수
                int itemCount = user.GetItemCount(dataId);
                // The count before spending is rebuilt by adding back the spent amount. For
                // example, 7 left after spending 3 logs a before-count of 10.
                int totalitemCount = itemCount + spendCount;
                // Each entry is written as "id(spent/before)," with a trailing comma. The whole
                // string goes into the expansion log together with the new level and the pre-spend
                // storage total.
                sb.AppendFormat("{0}({1}/{2}),", dataId, spendCount, totalitemCount);

                // 아이템 감소 로그
                Logger.Instance.WriteRdbChangeMaterialLog(Context, dataId, totalitemCount, -spendCount, itemCount, whDataObj);
            }

            // 창고 확장 로그
            Logger.Instance.WriteRdbWareHouseExpand(Context, DataId, warehouse.Level, sb.ToString(), totalItemCount);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
