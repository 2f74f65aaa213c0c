/*
 * Two request handlers for repairing a basic facility. The first one checks the facility and its
 * config and charges the repair cost. It then sets Level to 0 and ProducingAt to the time the
 * repair ends. The second one finishes the repair, once that time has been reached or early for
 * cash, and sets Level back to 1. The two handlers share only the facility's Level and
 * ProducingAt. Repair has to come first, because completion refuses any facility whose Level is
 * already 1 or more.
 */
using System;
using Melvator;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    [ActionInfo(RequestType.Facility_BasicRepair, typeof(ResponseBase), ActionInfoOption.Default)]
    public class FacilityBasicRepairAction : ActionBase {
        public FacilityBasicRepairAction(BaseSessionContext context, string objectId, string dataId) : base(context) {
            ObjectId = objectId;
            DataId = dataId;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }

        public override ResponseBase Execute() {
            var response = new ResponseBase();
            var user = Context.User;

            // 시설물 검사
            if (!user.Facility.ContainsKey(ObjectId)) {
                return ResultType.NotExistsModel;
            }
            var facilityModel = user.Facility[ObjectId];
            if (facilityModel.DataId != DataId) {
                return ResultType.NotExistsModel;
            }

            // 데이터 검사
            FacilityData data;
            // The config is looked up only after the facility's stored DataId has been matched
            // against the request, so the data always belongs to the facility being repaired.
            if (!ConstData.Instance.Facility.TryGetValue(DataId, out data)) {
                return ResultType.NotExistsData;
            }
            // Both branches read IntParams by index, so an empty list is rejected here before
            // either branch can index into it.
            if (data.IntParams == null || data.IntParams.Count <= 0) {
                return ResultType.Invalid;
            }

            // 연구소인 경우 특별 처리, 양동이 기본 아이템 + 자재
            if (DataId == Define.LaboratoryId) {
                // 파라미터 체크. 연구소 intParam : [공사 시간][미사용][양동이 소비 숫자][자재용 숫자]. strParam : 양동이 이름. 양동이 이름 추가시 개행하여 추가
                // [12, 0, 600, 300, 625002 585003]
                // [양동이 소비개수, 자재 소비 개수, 자재 아이템 id strParam 수만큼]
                if (data.IntParams.Count < (2 + 2) || data.StrParams == null || data.StrParams.Count <= 0 || string.IsNullOrEmpty(data.StrParams[0])) {
                    return ResultType.Invalid;
                }

                // The names come from one comma-separated string and must split into exactly two
                // names. Name i is paired with IntParams[i+2].
                var itemNames = data.StrParams[0].Trim().Split(',');
                if (itemNames.Length != 2) {
                    return ResultType.Invalid;
                }

                // 필요한 자원 체크
                for (var i = 0; i < itemNames.Length; i++) {
                    var dataName = itemNames[i].Trim();
                    var itemCount = data.IntParams[i+2];
                    if (!user.CheckSpendItem(dataName, itemCount)) {
                        return ResultType.NotEnoughItem;
                    }
                }

                // 자원 소비
                for (var i = 0; i < itemNames.Length; i++) {
                    var dataName = itemNames[i].Trim();
                    var itemCount = data.IntParams[i+2];

                    user.SpendItem(dataName, itemCount);
                    user.EventSpendItem(GameObject, dataName, itemCount); 
                }
            } else {
                // Any facility other than the laboratory pays IntParams[0] in game money. The data
                // id is included in the currency log text.
                int spendCount = data.IntParams[0];
                if (!user.CheckCurrency(Define.GameMoneyItem, spendCount)) {
                    return ResultType.NotEnoughGameMoney;
                }

                user.SpendCurrency(Define.GameMoneyItem, spendCount, string.Format("basicObj_repair_{0}", DataId));
                user.EventSpendCurrency(GameObject, Define.GameMoneyItem, spendCount);
            }

            // 진행 상태로 표시하기
            Int64 timeStamp = Timer.GetTimestamp();
            // Level 0 marks the facility as under repair. ProducingAt stores the absolute end
            // time: with now 1000 and BuildTime 300 it becomes 1300.
            facilityModel.Level = 0;
            facilityModel.ProducingAt = timeStamp + data.BuildTime;

            user.CheckMission(MissionType.RepairFacility, DataId);
            response.Result = ResultType.OK;
            return response;
        }
    }

    [ActionInfo(RequestType.Facility_BasicRepairComplete, typeof(ResponseBase), ActionInfoOption.Default)]
    public class FacilityBasicRepairCompleteAction : ActionBase {
        public FacilityBasicRepairCompleteAction(BaseSessionContext context, string objectId, string dataId, bool isInstant, int clientRemains = 0) : base(context) {
            ObjectId = objectId;
            DataId = dataId;
            IsInstant = isInstant;
            ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public bool IsInstant { get; set; }
        public int ClientRemains { get; set; }

        public override ResponseBase Execute() {
            var response = new ResponseBase();
            var user = Context.User;
            Int64 now = Timer.GetTimestamp();

            // 시설물 검사
            if (!user.Facility.ContainsKey(ObjectId)) {
                return ResultType.NotExistsModel;
            }
            var facilityModel = user.Facility[ObjectId];
            if (facilityModel.DataId != DataId) {
                return ResultType.NotExistsModel;
            }
            // A facility that is already active cannot be completed again, so repeated completion
            // requests are rejected.
            if (facilityModel.Level >= 1) {
                return ResultType.AlreadyCompleted;
            }

            // 즉시 생산 체크
            if (IsInstant) {
                // The remaining seconds are clamped at zero, so an instant request made after the
                // end time costs nothing when TimeToCashValue returns 0 for it.
                int notifyRemains = (int)System.Math.Max(facilityModel.ProducingAt - now, 0);

                int notifyCashValue = Calculator.TimeToCashValue(notifyRemains);
                // Cash is charged and logged only for a positive value. A failed cash spend stops
                // the request before the facility changes.
                if (notifyCashValue > 0) {
                    if (!CashHelper.GetHelper().SpendCash(Context, notifyCashValue
                        , CashHelper.CashSpendType.BASICOBJ_INST_REPAIR, "basicObj_repair")) {
                        return ResultType.NotEnoughCash;
                    }
                    user.EventSpendCurrency(GameObject, Define.CashItem, notifyCashValue);
                }
            } else if (facilityModel.ProducingAt - Define.NetworkToleranceSeconds > now) {
                return ResultType.Invalid;
            }

            // The end time is moved a minute into the past, so it reads as already reached.
            // Activate then sets Level to 1.
            facilityModel.ProducingAt = now - 60;
            facilityModel.Activate();

            response.Result = ResultType.OK;
            return response;
        }
    }
}
