// Stand-in for the game server: each farm's board (PrivateBoard_*). Articles live in memory beside the
// stored users; a secret article is shown only to the board's owner and its writer. The owner makes an
// article a notice or takes it back; the owner or the writer removes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvator.GameAction.Board;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace GameServer
{
    public static class BoardRules
    {
        static readonly ConditionalWeakTable<Server, Dictionary<string, List<BoardInfo>>> boards = new ConditionalWeakTable<Server, Dictionary<string, List<BoardInfo>>>();

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.PrivateBoard_Fetch] = call => List(call, ((PrivateBoardFetchAction)call.Action).ReceiverUserId);
            rules[RequestType.PrivateBoard_Write] = Write;
            rules[RequestType.PrivateBoard_Update] = Update;
            rules[RequestType.PrivateBoard_Remove] = Remove;
        }

        static List<BoardInfo> Board(Call call, string userId)
        {
            var all = boards.GetOrCreateValue(call.Server);
            List<BoardInfo> board;
            if (!all.TryGetValue(userId, out board))
                all[userId] = board = new List<BoardInfo>();
            return board;
        }

        /// <summary>The articles of the board that the caller may read, with their writers.</summary>
        static ResponseBase List(Call call, string receiverUserId)
        {
            if (string.IsNullOrEmpty(receiverUserId) || call.Server.Users.FindUser(receiverUserId) == null)
                return ResultType.NotExistsUser;
            var me = call.User.UserId;
            var shown = Board(call, receiverUserId).Where(b => b.Type != PrivateBoardType.Secret || receiverUserId == me || b.SenderUserId == me).ToList();
            var writers = new Dictionary<string, UserPartInfo>();
            foreach (var id in shown.Select(b => b.SenderUserId).Distinct())
            {
                var writer = call.Server.Users.FindUser(id);
                if (writer != null)
                    writers[id] = new UserPartInfo(writer, false);
            }
            return new ResponseBoardList { Result = ResultType.OK, BoardLists = shown, UserInfo = writers };
        }

        static ResponseBase Write(Call call)
        {
            var action = (PrivateBoardWriteAction)call.Action;
            var text = action.Text == null ? string.Empty : action.Text.Trim();
            if (text.Length == 0 || action.Type == PrivateBoardType.Notice)
                return ResultType.Invalid;
            if (string.IsNullOrEmpty(action.ReceiverUserId) || call.Server.Users.FindUser(action.ReceiverUserId) == null)
                return ResultType.NotExistsUser;
            var all = boards.GetOrCreateValue(call.Server);
            long id = all.Values.SelectMany(b => b).Select(b => b.Id).DefaultIfEmpty(0).Max() + 1;
            Board(call, action.ReceiverUserId).Add(new BoardInfo { Id = id, Type = action.Type, SenderUserId = call.User.UserId, Text = text, CreatedAt = DateTime.UtcNow });
            return List(call, action.ReceiverUserId);
        }

        static ResponseBase Update(Call call)
        {
            var info = ((PrivateBoardUpdateAction)call.Action).BoardInfo;
            var article = info == null ? null : Board(call, call.User.UserId).FirstOrDefault(b => b.Id == info.Id);
            if (article == null)
                return ResultType.NotExistsModel;
            article.Type = info.Type;
            return List(call, call.User.UserId);
        }

        static ResponseBase Remove(Call call)
        {
            var action = (PrivateBoardRemoveAction)call.Action;
            var board = Board(call, action.ReceiverUserId ?? string.Empty);
            var article = board.FirstOrDefault(b => b.Id == action.Id);
            if (article == null)
                return ResultType.NotExistsModel;
            if (action.ReceiverUserId != call.User.UserId && article.SenderUserId != call.User.UserId)
                return ResultType.Invalid;
            board.Remove(article);
            return ResultType.OK;
        }
    }
}
