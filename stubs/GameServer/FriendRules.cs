// Stand-in for the game server: following other users and visiting their farms. Who follows whom
// is kept by the server (UserStore); a neighbour of the FarmNpc table has a farm the master data
// starts, at its own level.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.GameAction.Friend;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace GameServer
{
    /// <summary>
    /// Answers the friend requests from the server's user store, where each user's follow list is
    /// kept by user id. The follow and follower counts on both users move only when a list really
    /// changes, and a new follow is refused once the list holds SocialMaxFollowCount ids. Fetching
    /// a friend's farm records the caller among that friend's daily visitors, and the visited-user
    /// answer lists those visitors together with the users who took up its help requests. Polling
    /// reports the followers numbered above the user's FollowerMaxId, then raises that mark to the
    /// highest number seen.
    /// </summary>
    public static class FriendRules
    {
        const int RecommendCount = 10;

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Friend_Follow] = Follow;
            rules[RequestType.Friend_Unfollow] = Unfollow;
            rules[RequestType.Friend_Search] = Search;
            rules[RequestType.Friend_Recommend] = Recommend;
            rules[RequestType.FetchFriend] = FetchFriend;
            rules[RequestType.Friend_KakaoInvite] = KakaoInvite;
            rules[RequestType.Friend_FetchVisitedUser] = FetchVisitedUser;
        }

        static ResponseBase Follow(Call call)
        {
            var user = call.User;
            string targetId = ((FriendFollowAction)call.Action).NewFollowUserId;
            var target = call.Server.Users.FindUser(targetId ?? string.Empty);
            if (target == null || target == user)
                return ResultType.NotExistsUser;
            var follows = call.Server.Users.Follows(user.UserId);
            if (!follows.Contains(targetId))
            {
                if (follows.Count >= SettingData.GetSettingValueAsInteger("SocialMaxFollowCount", 10))
                    return ResultType.FollowCountMax;
                follows.Add(targetId);
                user.FollowCount = follows.Count;
                target.FollowerCount++;
            }
            return new ResponseFollowChange { Result = ResultType.OK, IsFollow = true, UpdateFriendUserId = targetId, UpdateUserPartInfo = new UserPartInfo(target, true) };
        }

        static ResponseBase Unfollow(Call call)
        {
            var user = call.User;
            string targetId = ((FriendUnfollowAction)call.Action).UnfollowUserId;
            var target = call.Server.Users.FindUser(targetId ?? string.Empty);
            if (target == null)
                return ResultType.NotExistsUser;
            var follows = call.Server.Users.Follows(user.UserId);
            if (follows.Remove(targetId))
            {
                user.FollowCount = follows.Count;
                target.FollowerCount--;
            }
            return new ResponseFollowChange { Result = ResultType.OK, IsFollow = false, UpdateFriendUserId = targetId, UpdateUserPartInfo = new UserPartInfo(target, true) };
        }

        /// <summary>The user of that id (the search code FirstSync hands out is the user id).</summary>
        static ResponseBase Search(Call call)
        {
            var found = call.Server.Users.FindUser(((FriendSearchAction)call.Action).FriendId ?? string.Empty);
            var list = new List<UserPartInfo>();
            if (found != null && found != call.User)
                list.Add(new UserPartInfo(found, true));
            return new ResponseUserPartInfoList { Result = ResultType.OK, InfoList = list };
        }

        /// <summary>
        /// The user's social friends who play, then the other users, leaving out the user and those it
        /// follows, those recommended before last: RecommendCount at the most.
        /// </summary>
        static ResponseBase Recommend(Call call)
        {
            var action = (FriendRecommendAction)call.Action;
            var users = call.Server.Users;
            var follows = users.Follows(call.User.UserId);
            var recommended = action.RecommendedList ?? new string[0];
            var friendUids = action.FriendUids ?? new List<string>();
            var list = users.All
                .Where(u => u != call.User && u.SocialInfo != null && !follows.Contains(u.UserId))
                .OrderBy(u => recommended.Contains(u.UserId))
                .ThenByDescending(u => u.SocialInfo.SocialType == action.SocialType && friendUids.Contains(u.SocialInfo.Uid))
                .Take(RecommendCount)
                .Select(u => new UserPartInfo(u, true))
                .ToList();
            return new ResponseUserPartInfoList { Result = ResultType.OK, InfoList = list };
        }

        /// <summary>The visited farm, as the client's FriendVisitHelper lays it out.</summary>
        static ResponseBase FetchFriend(Call call)
        {
            string friendId = ((FetchFriendAction)call.Action).FriendUserId;
            var friend = call.Server.Users.FindUser(friendId ?? string.Empty);
            if (friend == null)
                return ResultType.NotExistsUser;
            if (!friend.VisitedUserDaily.Contains(call.User.UserId))
                friend.VisitedUserDaily.Add(call.User.UserId);
            var shop = call.Server.Users.Shop(friend.UserId);
            return new ResponseFriend
            {
                Result = ResultType.OK,
                UserId = friend.UserId,
                userInfo = friend.Info,
                area = friend.Area,
                warehouse = friend.Warehouse,
                boardQuest = friend.BoardQuest,
                facility = friend.Facility,
                NpcQuest = friend.NpcQuest,
                Obstacles = friend.Obstacles,
                Qltons = friend.Qltons,
                Achievement = friend.Achievement,
                UserShopSlotCount = Melvator.Util.Helper.TotalUserShopSlot(friend),
                UserShop = shop,
                HelpRequests = call.Server.Users.HelpRequests(friend.UserId),
                AdvQuest = friend.AdvQuest,
                LastLoginTime = friend.LastLoginTime,
                AdvDockRepiarIsComplete = friend.AdvDockRepiarIsComplete,
                VisitingUserInfo = new Dictionary<string, UserPartInfo> { { friend.UserId, new UserPartInfo(friend, true) } },
            };
        }

        /// <summary>Who came by today (FetchFriend keeps the visitors) and who helped with the user's requests.</summary>
        static ResponseBase FetchVisitedUser(Call call)
        {
            var users = call.Server.Users;
            return new ResponseVisitedUserList
            {
                Result = ResultType.OK,
                HappySecondsList = call.User.VisitedUserDaily.Select(users.FindUser).Where(u => u != null).Select(u => new UserPartInfo(u, true)).ToList(),
                HelpList = users.HelpRequests(call.User.UserId).Where(r => !string.IsNullOrEmpty(r.UserId)).Select(r => r.UserId).Distinct()
                    .Select(users.FindUser).Where(u => u != null).Select(u => new UserPartInfo(u, true)).ToList(),
            };
        }

        /// <summary>Records the invitation; the invited friend's own sign-in is a service the stand-in does not run.</summary>
        static ResponseBase KakaoInvite(Call call)
        {
            var action = (FriendKakaoInviteAction)call.Action;
            if (string.IsNullOrEmpty(action.KakaoUserId))
                return ResultType.Invalid;
            call.User.InvitedKakaoUser[action.KakaoUserId] = Melvator.Util.Timer.GetTimestamp();
            return new ResponseKakaoInvite { Result = ResultType.OK, InvitedKakaoUser = call.User.InvitedKakaoUser };
        }

        /// <summary>What the first polling tells of the user's friends.</summary>
        public static void Fill(Call call, ResponseFirstPolling response)
        {
            var users = call.Server.Users;
            var follows = users.Follows(call.User.UserId);
            var numbered = users.NumberedFollowers(call.User.UserId);
            var followers = numbered.Keys.ToList();
            response.Follows = follows.ToList();
            response.Followers = followers;
            response.FollowerCount = followers.Count;
            response.FollowerMaxId = call.User.FollowerMaxId = Math.Max(call.User.FollowerMaxId, numbered.Values.DefaultIfEmpty().Max());
            response.UserInfo = follows.Concat(followers).Distinct()
                .Select(users.FindUser).Where(u => u != null)
                .ToDictionary(u => u.UserId, u => new UserPartInfo(u, true));
        }

        /// <summary>What polling tells of the user's followers: those who followed it since it was last told, and their count.</summary>
        public static void Fill(Call call, ResponsePolling response)
        {
            var users = call.Server.Users;
            var numbered = users.NumberedFollowers(call.User.UserId);
            response.FollowersNew = numbered.Where(f => f.Value > call.User.FollowerMaxId).Select(f => users.FindUser(f.Key)).Where(u => u != null)
                .ToDictionary(u => u.UserId, u => new UserPartInfo(u, true));
            response.FollowerCount = numbered.Count;
            response.FollowerMaxId = call.User.FollowerMaxId = Math.Max(call.User.FollowerMaxId, numbered.Values.DefaultIfEmpty().Max());
        }
    }
}
