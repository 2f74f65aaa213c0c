/*
 * Grants free cash for watching an ad. The amount comes from the UnityAdsEarnCashAmount setting,
 * defaulting to 1, and is credited through CashHelper.EarnCash with the WATCH_ADS earn type.
 */
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;
using Melvator.Log;
using Melvator.IAP;
using Melvator.Data;
using Melvator.Context;
using Melvator.Schema;

namespace Melvator.GameAction.User
{
    [ActionInfoAttribute(
        type: RequestType.GetCashByAds,
        responseType: typeof(ResponseBase)
        )]
    public class EarnCashByAdsAction : ActionBase
    {
        public EarnCashByAdsAction(BaseSessionContext context) : base(context)
        {
        }
        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            int earnAmount = SettingData.GetSettingValueAsInteger("UnityAdsEarnCashAmount", 1);
            // If the helper refuses the grant, the request is answered with Invalid and nothing
            // else is changed.
            if (!CashHelper.GetHelper().EarnCash(Context, earnAmount, CashHelper.FreeCashEarnType.WATCH_ADS))
                return ResultType.Invalid;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
