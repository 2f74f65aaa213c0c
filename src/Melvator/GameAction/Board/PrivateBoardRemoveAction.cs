/*
 * Request to delete one article, identified by Id, from the board of the user named by
 * ReceiverUserId. Execute only returns RunOnServer, and the ActionInfo attribute declares a plain
 * ResponseBase answer with no article list.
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
    /// Removes one article from a farm's board.
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Remove,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class PrivateBoardRemoveAction : ActionBase
    {
        public PrivateBoardRemoveAction(BaseSessionContext context, string receiverUserId, long id) : base(context)
        {
            ReceiverUserId = receiverUserId;
            Id = id;
        }

        public string ReceiverUserId { get; set; }
        /// <summary>
        /// Article id as the caller passes it; nothing on this side checks it.
        /// </summary>
        public long Id { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
