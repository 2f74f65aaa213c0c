/*
 * Client-side request for recommended friends, holding the social type, the player's social friend
 * ids and the ids already recommended; its Execute does nothing locally.
 */
namespace Melvator.GameAction.Friend
{
    using System.Collections.Generic;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 추천 친구 목록: 소셜 친구 중 게임을 하는 사람과, 이미 추천한 사람을 뺀 다른 사용자들. 서버가 답한다.
    /// </summary>
    [ActionInfo(RequestType.Friend_Recommend,
      typeof(ResponseUserPartInfoList), ActionInfoOption.Default)]
    public class FriendRecommendAction : ActionBase
    {
        public FriendRecommendAction(BaseSessionContext context, SocialType socialType, List<string> friendUids, string[] recommendedList)
          : base(context)
        {
            SocialType = socialType;
            FriendUids = friendUids;
            RecommendedList = recommendedList;
        }

        public SocialType SocialType { get; set; }
        public List<string> FriendUids { get; set; }
        public string[] RecommendedList { get; set; }

        /// <summary>
        /// Execute returns ResultType.RunOnServer cast to ResponseBase. The list and the array are
        /// stored as references, so later changes by the caller show through these properties.
        /// </summary>
        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
