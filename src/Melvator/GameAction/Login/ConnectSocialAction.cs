namespace Melvator.GameAction.Login
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Links a social account to the signed-in farm. Only the server knows whether the account
    /// already belongs to another farm; then it answers Invalid with that farm's info, unless
    /// IsForce asks to link it to this farm anyway.
    /// </summary>
    [ActionInfo(RequestType.ConnectSocial,
      typeof(ResponseUserPartInfo), ActionInfoOption.Default)]
    public class ConnectSocialAction : ActionBase
    {
        public ConnectSocialAction(BaseSessionContext context,
          SocialInfo socialInfo, bool isForce) : base(context)
        {
            SocialInfo = socialInfo;
            IsForce = isForce;
        }

        public SocialInfo SocialInfo { get; set; }
        public bool IsForce { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
