namespace Melvator.GameAction.Coupon
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Redeems a coupon code. The server checks the code and puts its rewards in the gift box.
    /// </summary>
    [ActionInfo(RequestType.Coupon_Redeem,
      typeof(ResponseGiftBoxList), ActionInfoOption.Default)]
    public class CouponRedeemAction : ActionBase
    {
        public CouponRedeemAction(BaseSessionContext context, string code) : base(context)
        {
            Code = code;
        }

        public string Code { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
