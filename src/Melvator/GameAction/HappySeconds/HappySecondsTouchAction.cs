/*
 * Client-side request for touching a furniture object on a visited friend's farm to collect happy
 * seconds; Execute does no local work.
 */
namespace Melvator.GameAction.HappySeconds
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// 訪問中の友達の家具にタッチしてハッピー秒をもらう。もらえる秒数と残り回数はサーバーが決める。
    /// </summary>
    [ActionInfo(RequestType.HappySeconds_Touch, typeof(ResponseHappySeconds), ActionInfoOption.Default)]
    public class HappySecondsTouchAction : ActionBase
    {
        public HappySecondsTouchAction(BaseSessionContext context, string friendUserId, string objectId, string dataId, string locale) : base(context)
        {
            this.FriendUserId = friendUserId;
            this.ObjectId = objectId;
            this.DataId = dataId;
            this.Locale = locale;
        }

        /// <summary>
        /// FriendUserId, ObjectId, DataId and Locale are stored exactly as passed, and the locale
        /// string is kept alongside the ids without being read here. Execute returns
        /// ResultType.RunOnServer and changes no local user state.
        /// </summary>
        public string FriendUserId { get; set; }
        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
