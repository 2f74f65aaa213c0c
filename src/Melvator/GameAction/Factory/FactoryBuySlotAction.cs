/*
 * Buys one more regular slot for a factory, paid in cash. The price comes from the comma-separated
 * setting FacilitySlotCashPriceList, indexed by how many slots the factory already has beyond
 * FacilitySlotDefaultCount. A zero price skips the cash spend. The returned ResponseFacility
 * carries the updated model.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Factory
{
    /// <summary>
    /// 팩토리 슬롯 확장
    /// 
    /// 캐시로 확장한다.
    /// </summary>
    [ActionInfo(RequestType.Factory_BuySlot, typeof (ResponseFacility))]
    public class FactoryBuySlotAction : ActionBase
    {
        public FactoryBuySlotAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseFacility();
            UserSchema user = Context.User;

            // 1. 예외 처리
            if (!user.Facility.ContainsKey(ObjectId))
            {
                return ResultType.NotExistsModel;
            }

            FacilityModel model = user.Facility[ObjectId];

            if (model.SlotCount >= Define.FactoryMaxSlotCount)
            {
                return ResultType.NotEnoughSlotCapacity;
            }

            // 2. 캐시 소모
            int slotCurDefaultCount = SettingData.GetSettingValueAsInteger("FacilitySlotDefaultCount", 2);

            string priceList = SettingData.GetSettingValue("FacilitySlotCashPriceList", null);
            if (priceList == null)
            {
                return ResultType.Invalid;
            }

            string[] splitted = priceList.Replace(" ", string.Empty).Split(',');
            // Spaces are removed before splitting. For example, list "10, 20, 30" with default
            // count 2 and SlotCount 3 uses index 1, so the slot costs 20.
            int cash = Int32.Parse(splitted[model.SlotCount - slotCurDefaultCount]);

            if (cash > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.FACTORY_SLOT_BUY, model.DataId))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(GameObject, "10200000", cash);
            }

            // If more items are waiting than the current slots hold, a disposable slot is granted
            // as well. For example, 5 producing with 1 complete leaves 4 waiting; with SlotCount 3
            // that adds one disposable slot before SlotCount becomes 4.
            int emptySlotCount = 0;
            int completeCount = model.GetCompletedCount(user, out emptySlotCount);
            int waitCount = model.Producing.Count - completeCount;
            if (waitCount - model.SlotCount > 0)
            {
                model.DisposableSlotCount++;
            }

            model.SlotCount++;

            response.Model = model;
            response.Result = ResultType.OK;

            return response;
        }
    }
}
