/*
 * Handles buying and placing a facility. It checks, in this order: the config entry, the deco
 * limits, the green point balance, the special storage required by second-track facilities, the
 * footprint (turned when rotated), and the user's own buy rules. Once every check passes, it
 * builds a new FacilityModel and prepares warehouse storage or factory slots. It then charges the
 * sale prices through BuyProcess and only at the end adds the model to the user's facilities under
 * a new object id. BuyProcess and CheckDecoLandable are static and take the session context
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Melvator;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    [ActionInfo(RequestType.Facility_Buy, typeof(ResponseBuyFacility), ActionInfoOption.Default)]
    public class FacilityBuyAction : ActionBase {
        /// <summary>
        /// Col and Row give the grid cell where the footprint is placed. Rotate tells whether the
        /// footprint's width and height are swapped.
        /// </summary>
        public FacilityBuyAction(BaseSessionContext context, string dataId, bool rotate, int col, int row) : base(context) {
            DataId = dataId;
            Rotate = rotate;
            Col = col;
            Row = row;
        }

        public string DataId { get; set; }
        public bool Rotate { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        public override ResponseBase Execute() {

            // An unknown DataId returns here, before the direct dictionary indexing that follows.
            if (!ConstData.Instance.Facility.ContainsKey(DataId)) {
                return ResultType.NotExistsData;
            }

            // Landmark 건설 가능 여부 체크
            var data = ConstData.Instance.Facility[DataId];
            if(data.Type == FacilityType.Deco)
            {
                var res = CheckDecoLandable(Context, data.DecoType);
                if (res != ResultType.OK)
                {
                    return res;
                }
            }

            // Only a negative GreenPoint uses points. Free points (dp - usingDP) must cover its
            // absolute value: with dp 50, usingDP 45 and GreenPoint -10, only 5 are free and the
            // buy is refused.
            if(data.GreenPoint < 0)
            {
                int usingDP, dp;
                Context.User.GetDP(out dp, out usingDP);
                if((dp - usingDP) < System.Math.Abs(data.GreenPoint))
                {
                    return ResultType.NotEnoughGreenPoint;
                }
            }

            // 보조 target 시설물 구매 가능 여부 체크
            if (data.Track == FactoryTrackType.Second)
            {
                if(!Context.User.IsFacilityExist(Define.SpecialStorageId))
                {
                    return ResultType.NotExistsModel;
                }
            }


            // Rotation swaps the footprint, so a 2x3 facility takes up 3x2 cells in the
            // landability check.
            int colSize = data.ColSize;
            int rowSize = data.RowSize;
            if (Rotate) {
                colSize = data.RowSize;
                rowSize = data.ColSize;
            }

            var user = Context.User;
            if (!user.IsLandable(Col, Row, colSize, rowSize, string.Empty, data)) {
                return ResultType.NotLandable;
            }

            var resultCheck = user.CheckBuyFacility(DataId);
            if (resultCheck != ResultType.OK) {
                return resultCheck;
            }

            var response = new ResponseBuyFacility();

            // The object id is taken before any charge. The model is stored under it only after
            // BuyProcess, so a rejection by any earlier check leaves user.Facility unchanged.
            response.objectId = user.NewFacilityObjectId();
            var model = new FacilityModel { DataId = DataId, Rotate = Rotate, CreateAt = Timer.GetTimestamp() };
            model.SetColRow(Col, Row);

            if (data.Type == FacilityType.Storage) {
                // A warehouse record is created only when the storage has warehouse config and the
                // user has none for that id yet. Buying another copy keeps the existing stored
                // items.
                if (ConstData.Instance.Warehouse.ContainsKey(data.Id) && !user.Warehouse.ContainsKey(data.Id)) {
                    user.Warehouse.Add(data.Id, new WarehouseModel());
                }
            }
            else if (data.Type == FacilityType.Factory) {
                // Factories get the configured default slot count, which is 2 if the setting is
                // missing. The feed factory gets one more (3 with the default) and second-track
                // factories get exactly 1.
                int slotCount = SettingData.GetSettingValueAsInteger("FacilitySlotDefaultCount", 2); 

                if (DataId.Equals(Define.FeedFactoryId)) {
                    slotCount++;
                }
                else if(data.Track == FactoryTrackType.Second) {
                    slotCount = 1;
                }
                model.SlotCount = slotCount;

                // 보유한 시설물 업그레이드 값을 증설한 시설물에 복사
                FacilityModel fmodel;
                // A new factory of the same DataId copies the upgrade levels of one the user
                // already owns. A fresh FacilityUpgradeInfo is built, so the two facilities do not
                // share the object and later upgrades to one leave the other alone.
                bool exist = user.IsFacilityExist(DataId, out fmodel);
                if(exist && fmodel.UpgradeInfo != null)
                {
                    model.UpgradeInfo = new Struct.FacilityUpgradeInfo();
                    model.UpgradeInfo.IncreaseGameMoneyRewardLevel = fmodel.UpgradeInfo.IncreaseGameMoneyRewardLevel;
                    model.UpgradeInfo.IncreaseExpRewardLevel = fmodel.UpgradeInfo.IncreaseExpRewardLevel;
                    model.UpgradeInfo.ReduceTimeLevel = fmodel.UpgradeInfo.ReduceTimeLevel;
                    model.UpgradeInfo.IncreaseSlotLevel = fmodel.UpgradeInfo.IncreaseSlotLevel;
                }
            }
            
            // A facility with zero build time is usable at once (Level 1). Any other facility
            // keeps Level 0, and GetBuildState measures its progress from CreateAt.
            if (data.BuildTime == 0) {
                model.Activate();
            }

            user.CheckMission(MissionType.FacilityCount, DataId);

            if (data.Type == FacilityType.Factory)
            {
                user.CheckMission(MissionType.FactoryBuy, DataId);
            }
            else if (data.Type == FacilityType.Deco)
            {
                user.CheckMission(MissionType.DecoBuy, DataId);
            }

            // 판매 정보 구매 처리
            var buyInfo = BuyProcess(Context, DataId, response.objectId, GameObject);
            if (buyInfo != null && buyInfo.PriceInfo != null)
            {
                response.PriceInfo = new List<SalesPrice>(buyInfo.PriceInfo);
            }

            user.Facility.Add(response.objectId, model);

            response.Result = ResultType.OK;

            return response;
        }

        /// <summary>
        /// Local execution runs the same checks and state changes as a server request.
        /// </summary>
        public override ResponseBase ExecuteLocal() {
            return Execute();
        }

        /// <summary>
        /// Charges each price entry of the user's sales info for dataId in that entry's currency
        /// and returns the sales info, or null when there is none. The caller must ensure dataId
        /// exists in config, because it is indexed directly. The mission check, the spend
        /// descriptions and the landmark log all use the same data.
        /// </summary>
        public static SalesInformationData BuyProcess(BaseSessionContext context, string dataId, string objectId, object sender)
        {
            var user = context.User;
            FacilityData data = ConstData.Instance.Facility[dataId];
            CashHelper.CashSpendType type = CashHelper.CashSpendType.FACILITY_BUY;
            if (data.Type == FacilityType.Deco) {
                type = CashHelper.CashSpendType.FACILITY_DECO_BUY;
            }
            // One description string, for example "FACILITY_BUY Factory <id>", goes with every
            // currency spent for this purchase.
            var desc = string.Format("{0} {1} {2}", type, data.Type, dataId);

            var saleInfo = user.FindSalesInfo(dataId);
            if(saleInfo == null)
            {
                return null;
            }
            if (saleInfo.PriceInfo != null)
            {
                for(var i=0; i<saleInfo.PriceInfo.Count; ++i)
                {
                    var pi = saleInfo.PriceInfo[i];
                    switch (pi.Currency)
                    {
                        case Melvator.Types.CurrencyType.GameMoney:
                            user.SpendCurrency(Define.GameMoneyItem, pi.Price, desc);
                            user.EventSpendCurrency(sender, Define.GameMoneyItem, pi.Price);

                            if (data.Type == FacilityType.Deco)
                            {
                                user.CheckMission(MissionType.DecoBuyGameMoney, dataId, pi.Price);
                            }
                            break;
                        case Melvator.Types.CurrencyType.Cash:
                            CashHelper.GetHelper().SpendCash(context, pi.Price, type, desc);
                            user.EventSpendCurrency(sender, Define.CashItem, pi.Price);
                            break;
                        // For this currency the price entry's own Id is used as the currency item,
                        // unlike the fixed game money and cash items.
                        case Melvator.Types.CurrencyType.MelvatorPoint:
                            user.SpendCurrency(pi.Id, pi.Price, desc);
                            user.EventSpendCurrency(sender, pi.Id, pi.Price);
                            break;
                        default:
                            // An entry with any other currency is skipped without charging.
                            continue;
                    }
                }
            }

            // Landmark purchases that have prices are logged with a text made of currency and
            // price pairs, for example "GameMoney 500 Cash 10 ".
            if(data.DecoType == DecoType.Landmark &&
                saleInfo.PriceInfo != null && saleInfo.PriceInfo.Count > 0)
            {
                var sb = new StringBuilder();
                for(var i=0; i<saleInfo.PriceInfo.Count; ++i)
                {
                    var pi = saleInfo.PriceInfo[i];
                    sb.AppendFormat("{0} {1} ", pi.Currency, pi.Price);
                }
                context.RdbLogContext.LogLandmarkExpUp(objectId, dataId, 0,0, 1,1,0,0, sb.ToString());
            }

            return saleInfo;
        }

        /// <summary>
        /// Returns OK, or the limit result for the kind of deco being placed. Accounts listed as
        /// farm NPCs and the QA_GLOBAL deploy target skip the limits.
        /// </summary>
        public static ResultType CheckDecoLandable(BaseSessionContext context, DecoType decoType)
        {
            if(ConstData.Instance.FarmNpc.ContainsKey(context.User.SocialInfo.Uid))
            {
                return ResultType.OK;
            }
            if (Version.DeployTarget == DeployTarget.QA_GLOBAL)
            {
                return ResultType.OK;
            }

            // 설치가능한 랜드마크 총 갯수 체크
            int landmarkCount = 0;
            int deco = 0;
            int etc = 0;
            FacilityData saleInfo;
            // Only placed deco facilities are counted: stored ones and ones whose DataId has no
            // config entry are left out.
            foreach (var item in context.User.Facility)
            {
                var fm = item.Value;
                if (!ConstData.Instance.Facility.TryGetValue(fm.DataId, out saleInfo) ||
                    saleInfo.Type != FacilityType.Deco || fm.IsStored)
                {
                    continue;
                }

                // Fence and Road share one counter held in landmarkCount. Floor has its own
                // counter, and every other deco type adds to deco.
                if (saleInfo.DecoType == DecoType.Fence || saleInfo.DecoType == DecoType.Road)
                {
                    ++landmarkCount;
                }
                else if(saleInfo.DecoType == DecoType.Floor)
                {
                    ++etc;
                }
                else
                {
                    ++deco;
                }
            }
            if(decoType == DecoType.Fence || decoType == DecoType.Road)
            {
                int maxFRCount = SettingData.GetSettingValueAsInteger("FenceLandLimit", 200);
                // The limit is reached when the count equals it. With the default of 200 and 200
                // fences or roads placed, the next one is refused.
                if(maxFRCount <= landmarkCount)
                {
                    return ResultType.FenceRoadMaxLimit;
                }
            }
            else if(decoType == DecoType.Floor)
            {
                int maxCount = SettingData.GetSettingValueAsInteger("FloorLandLimit", 150);
                if(maxCount <= etc)
                {
                    return ResultType.FloorLandMaxLimit;
                }
            }
            else
            {
                int maxDecoCount = SettingData.GetSettingValueAsInteger("DecoLandLimit", 100);
                // The general deco limit (100 by default) applies to every deco type other than
                // fence, road and floor.
                if (maxDecoCount <= deco)
                {
                    return ResultType.DecoMaxLimit;
                }
            }

            return ResultType.OK;
        }
    }
}
