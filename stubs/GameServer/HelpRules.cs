// Stand-in for the game server: help requests between friends. A user asks for help with a fruit
// tree (Friend_HelpRequest) or an NPC order box (NpcQuest_HelpRequest); the server keeps the open
// requests, tells the user's followers who needs help (polling, Friend_FetchHelpRequest, a visit),
// and marks a request helped when a friend fills that box (NpcQuestRules) or helps that wilted
// tree (FruitTree_Help); the tree's request goes when its owner revives it (FruitTree_Revive). The
// two request actions only keep the client's own list in their Execute (User.Instance), so the
// server's rule stands in for it.
using System.Collections.Generic;
using System.Linq;
using Melvator.GameAction.Friend;
using Melvator.GameAction.FruitTree;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace GameServer
{
    public static class HelpRules
    {
        /// <summary>The requests whose action's own Execute does only the client's bookkeeping, or is run by the rule.</summary>
        public static readonly RequestType[] InsteadOfExecute = { RequestType.Friend_HelpRequest, RequestType.NpcQuest_HelpRequest, RequestType.FruitTree_Revive };

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Friend_HelpRequest] = TreeHelpRequest;
            rules[RequestType.NpcQuest_HelpRequest] = NpcQuestHelpRequest;
            rules[RequestType.Friend_FetchHelpRequest] = FetchHelpRequest;
            rules[RequestType.FruitTree_Help] = TreeHelp;
            rules[RequestType.FruitTree_Revive] = TreeRevive;
        }

        /// <summary>The owner revives a helped tree: its help request is done with, as the phone drops it from its own list.</summary>
        static ResponseBase TreeRevive(Call call)
        {
            var response = call.Action.Execute();
            if (response.Result == ResultType.OK)
                call.Server.Users.HelpRequests(call.User.UserId).RemoveAll(r => r.HelpRequestType == HelpRequestType.FruitTree && r.HelpParamValue == ((FruitTreeReviveAction)call.Action).ObjectId);
            return response;
        }

        /// <summary>A visitor helps the owner's wilted fruit tree: the tree is marked helped for its owner to revive, and its request helped and counted as an order box's is.</summary>
        static ResponseBase TreeHelp(Call call)
        {
            var action = (FruitTreeHelpAction)call.Action;
            var owner = call.Server.Users.FindUser(action.FriendUserId ?? string.Empty);
            FacilityModel tree;
            if (owner == null || owner == call.User)
                return ResultType.NotExistsUser;
            if (action.ObjectId == null || !owner.Facility.TryGetValue(action.ObjectId, out tree))
                return ResultType.NotExistsModel;
            if (tree.Level < tree.GetFruitTreeMaxLevel())
                return ResultType.Invalid;
            if (tree.HelpReceived > 0)
                return ResultType.AlreadyHelped;
            tree.HelpReceived = 1;
            tree.HelperUid = call.User.UserId;
            if (Helped(call.Server.Users, owner, HelpRequestType.FruitTree, action.ObjectId, call.User))
                SeveralRankRules.Count(call.User, SeveralRankType.Help, 1);
            return new ResponseFruitTreeHelp { Result = ResultType.OK };
        }

        static ResponseBase TreeHelpRequest(Call call)
        {
            var action = (FriendHelpRequestAction)call.Action;
            if (action.ObjectId == null || !call.User.Facility.ContainsKey(action.ObjectId))
                return ResultType.NotExistsModel;
            Open(call, HelpRequestType.FruitTree, action.ObjectId);
            return ResultType.OK;
        }

        static ResponseBase NpcQuestHelpRequest(Call call)
        {
            var action = (NpcQuestHelpRequestAction)call.Action;
            var user = call.User;
            if (user.NpcQuest == null || action.QuestIdx < 0 || action.QuestIdx >= user.NpcQuest.Count)
                return ResultType.Invalid;
            var quest = user.NpcQuest[action.QuestIdx];
            if (quest.Box == null || action.BoxIdx < 0 || action.BoxIdx >= quest.Box.Count)
                return ResultType.Invalid;
            if (call.Server.Users.HelpRequests(user.UserId).Any(r => r.HelpRequestType == HelpRequestType.NpcQuest && r.HelpParamValue == action.HelpParamValue && string.IsNullOrEmpty(r.UserId)))
                return ResultType.AlreadyHelped;
            quest.Box[action.BoxIdx].IsHelpReceived = false;
            Open(call, HelpRequestType.NpcQuest, action.HelpParamValue);
            return ResultType.OK;
        }

        static void Open(Call call, HelpRequestType type, string param)
        {
            var requests = call.Server.Users.HelpRequests(call.User.UserId);
            requests.RemoveAll(r => r.HelpRequestType == type && r.HelpParamValue == param);
            requests.Add(new UserHelpRequestInfo { HelpRequestType = type, HelpParamValue = param });
        }

        /// <summary>The followed users who wait for help.</summary>
        static ResponseBase FetchHelpRequest(Call call)
        {
            var users = call.Server.Users;
            return new ResponseHelpUserPartInfoList
            {
                Result = ResultType.OK,
                FollowList = users.Follows(call.User.UserId).Where(id => NeedsHelp(users, id))
                    .Select(users.FindUser).Where(u => u != null).Select(u => new UserPartInfo(u, false)).ToList(),
            };
        }

        public static bool NeedsHelp(UserStore users, string userId)
        {
            return users.HelpRequests(userId).Any(r => string.IsNullOrEmpty(r.UserId));
        }

        /// <summary>Which followed users wait for help, as polling reports it.</summary>
        public static Dictionary<string, bool> FriendsNeedingHelp(Call call)
        {
            var users = call.Server.Users;
            return users.Follows(call.User.UserId).ToDictionary(id => id, id => NeedsHelp(users, id));
        }

        /// <summary>The owner's open request of that type for that order is helped by the helper; false when none is open.</summary>
        public static bool Helped(UserStore users, UserSchema owner, HelpRequestType type, string param, UserSchema helper)
        {
            var request = users.HelpRequests(owner.UserId).FirstOrDefault(r => r.HelpRequestType == type && r.HelpParamValue == param && string.IsNullOrEmpty(r.UserId));
            if (request == null)
                return false;
            request.UserId = helper.UserId;
            request.UserName = helper.Info.Name;
            request.UserLevel = helper.Info.Level;
            request.UserProfileUrl = helper.Info.ProfileUrl;
            request.IsProvideUserInfo = true;
            return true;
        }
    }
}
