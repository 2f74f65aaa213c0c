/*
 * Holds Locale, KakaoUserId and HashedTalkUserId for the Friend_KakaoInvite request, whose
 * response type is ResponseKakaoInvite. Execute does no local work and only returns the
 * RunOnServer result under the EmptyClient option, so the three properties are the only values
 * this class adds to the action.
 */
namespace Melvator.GameAction.Friend
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    [ActionInfo(RequestType.Friend_KakaoInvite,
      typeof(ResponseKakaoInvite), ActionInfoOption.Default)]
    public class FriendKakaoInviteAction : ActionBase
    {
        public FriendKakaoInviteAction(BaseSessionContext context,
          string locale, string kakaoUserId, string hashedTalkUserId) : base(context)
        {
            Locale = locale;
            KakaoUserId = kakaoUserId;
            HashedTalkUserId = hashedTalkUserId;
        }

        public string Locale { get; set; }
        public string KakaoUserId { get; set; }
        public string HashedTalkUserId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)Types.ResultType.RunOnServer;
        }
    }
}
