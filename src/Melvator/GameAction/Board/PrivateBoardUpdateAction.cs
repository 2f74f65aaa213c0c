/*
 * Request to change one article of the player's own board. The whole BoardInfo is sent as given,
 * Execute only returns RunOnServer, and the list comes back as a ResponseBoardList.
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
    /// Updates an article of the player's own board, such as its notice mark.
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Update,
      typeof(ResponseBoardList), ActionInfoOption.Default)]
    public class PrivateBoardUpdateAction : ActionBase
    {
        public PrivateBoardUpdateAction(BaseSessionContext context, BoardInfo boardInfo) : base(context)
        {
            BoardInfo = boardInfo;
        }

        /// <summary>
        /// Stored exactly as the caller passes it, with no check.
        /// </summary>
        public BoardInfo BoardInfo { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
