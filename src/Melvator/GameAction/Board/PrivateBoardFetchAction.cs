/*
 * Request for one page of a farm's board. ReceiverUserId picks the board and LastId sets the
 * paging point. Execute only returns RunOnServer, so the articles arrive in the ResponseBoardList
 * that the ActionInfo attribute names.
 */
namespace Melvator.GameAction.Board
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;

    /// <summary>
    /// Fetches the articles of a farm's board (the receiver's) older than LastId; -1 fetches the newest.
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Fetch,
      typeof(ResponseBoardList), ActionInfoOption.Default)]
    public class PrivateBoardFetchAction : ActionBase
    {
        /// <summary>
        /// Stores both parameters exactly as given, without checks.
        /// </summary>
        public PrivateBoardFetchAction(BaseSessionContext context, string receiverUserId, long lastId) : base(context)
        {
            ReceiverUserId = receiverUserId;
            LastId = lastId;
        }

        public string ReceiverUserId { get; set; }
        public long LastId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
