/*
 * Request to post an article on the board of the user named by ReceiverUserId. It carries the
 * article's Text, its PrivateBoardType and the LastId paging point. Execute only returns
 * RunOnServer, so the answer arrives as one ResponseBoardList.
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
    /// Writes an article (normal or secret) on a farm's board; the server answers the articles after LastId.
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Write,
      typeof(ResponseBoardList), ActionInfoOption.Default)]
    public class PrivateBoardWriteAction : ActionBase
    {
        public PrivateBoardWriteAction(BaseSessionContext context, string receiverUserId, string text, long lastId, PrivateBoardType type) : base(context)
        {
            ReceiverUserId = receiverUserId;
            Text = text;
            LastId = lastId;
            Type = type;
        }

        public string ReceiverUserId { get; set; }
        /// <summary>
        /// Text is stored as given; no length or empty check happens here.
        /// </summary>
        public string Text { get; set; }
        public long LastId { get; set; }
        public PrivateBoardType Type { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
