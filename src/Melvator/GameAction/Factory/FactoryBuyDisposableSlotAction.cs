/*
 * Adds one disposable slot to a factory in exchange for one unit of currency "10600000". It
 * refuses once SlotCount plus DisposableSlotCount reaches 50 and checks the currency before
 * spending it. It records the spend with the facility's DataId and returns the updated model in a
 * ResponseFacility.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Data;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_BuyDisposableSlot, typeof (ResponseFacility))]
    public class FactoryBuyDisposableSlotAction : ActionBase
    {
        public FactoryBuyDisposableSlotAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseFacility();
            Model.FacilityModel model = Context.User.Facility[ObjectId];

            // The cap counts both kinds of slot, so 40 regular and 10 disposable slots already
            // block a purchase.
            if (model.SlotCount + model.DisposableSlotCount >= 50)
            {
                return ResultType.NotEnoughSlotCapacity;
            }

            // 슬롯 확장권
            if (!Context.User.CheckCurrency("10600000", 1))
            {
                return ResultType.NotEnoughSlotTicket;
            }

            Context.User.SpendCurrency("10600000", 1,
                string.Format("Factory_BuyDisposableSlot {0}", model.DataId));
            Context.User.EventSpendCurrency(GameObject, "10600000", 1);

            // 소멸 슬롯 증가 (강화 슬롯 증가X)
            model.DisposableSlotCount++;

            response.Model = model;
            response.Result = ResultType.OK;

            return response;
        }
    }
}
