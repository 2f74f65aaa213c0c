// Stand-in for the game server: its accounts and sessions, kept in memory for as long as it runs.
// An account is found by the social id it logs in with (a guest logs in with its access key) and
// holds the user's UserSchema once its first sync has built it, its roadside shop, whom it
// follows and its help requests.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Data;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Struct;

namespace GameServer
{
    public class Session
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public SocialInfo SocialInfo { get; set; }
        /// <summary>Null until FirstSync.</summary>
        public UserSchema User { get; set; }
    }

    public class UserStore
    {
        readonly Dictionary<string, string> userIds = new Dictionary<string, string>();
        readonly Dictionary<string, UserSchema> users = new Dictionary<string, UserSchema>();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, List<string>> follows = new Dictionary<string, List<string>>();
        readonly Dictionary<string, List<UserHelpRequestInfo>> helpRequests = new Dictionary<string, List<UserHelpRequestInfo>>();
        readonly Dictionary<string, Dictionary<int, UserShopModel>> shops = new Dictionary<string, Dictionary<int, UserShopModel>>();
        readonly Dictionary<string, Dictionary<long, GiftInfo>> gifts = new Dictionary<string, Dictionary<long, GiftInfo>>();
        readonly Dictionary<string, long> followNumbers = new Dictionary<string, long>();
        int lastUserId = 10000;
        long lastFollowNumber;

        /// <summary>The profile pictures users uploaded, by user id.</summary>
        public readonly Dictionary<string, byte[]> Pictures = new Dictionary<string, byte[]>();

        /// <summary>Completed adventures by user id, the adventure ranking's scores.</summary>
        public readonly Dictionary<string, int> AdvScores = new Dictionary<string, int>();

        public string NewGuestAccessKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Opens a session for the account of that social id, making the account on its first login.</summary>
        public Session Login(SocialInfo socialInfo)
        {
            string key = socialInfo.ToString();
            string userId;
            if (!userIds.TryGetValue(key, out userId))
            {
                userId = (++lastUserId).ToString();
                userIds[key] = userId;
            }
            return NewSession(userId, socialInfo);
        }

        /// <summary>A new session for the same account, as a reconnect gets.</summary>
        public Session Renew(Session session)
        {
            sessions.Remove(session.Id);
            return NewSession(session.UserId, session.SocialInfo);
        }

        Session NewSession(string userId, SocialInfo socialInfo)
        {
            UserSchema user;
            users.TryGetValue(userId, out user);
            var session = new Session { Id = Guid.NewGuid().ToString("N"), UserId = userId, SocialInfo = socialInfo, User = user };
            sessions[session.Id] = session;
            return session;
        }

        public Session FindSession(string sessionId)
        {
            Session session;
            return sessionId != null && sessions.TryGetValue(sessionId, out session) ? session : null;
        }

        /// <summary>A user, or a FarmNpc neighbour, whose farm the master data starts on first sight.</summary>
        public UserSchema FindUser(string userId)
        {
            UserSchema user;
            FarmNpcData npc;
            if (!users.TryGetValue(userId, out user) && ConstData.Instance.FarmNpc.TryGetValue(userId, out npc))
            {
                users[userId] = user = LoginRules.NewUser(new Session { UserId = userId });
                user.Info.Level = npc.Level;
            }
            return user;
        }

        public IEnumerable<UserSchema> All { get { return users.Values; } }

        /// <summary>The ids the user follows.</summary>
        public List<string> Follows(string userId)
        {
            List<string> list;
            if (!follows.TryGetValue(userId, out list))
                follows[userId] = list = new List<string>();
            return list;
        }

        public List<string> Followers(string userId)
        {
            return follows.Where(f => f.Value.Contains(userId)).Select(f => f.Key).ToList();
        }

        /// <summary>
        /// The user's followers, each with its follow's number: follows are numbered in the order the
        /// server first sees them, so one the user was not told of has a number above its FollowerMaxId.
        /// </summary>
        public Dictionary<string, long> NumberedFollowers(string userId)
        {
            var numbered = new Dictionary<string, long>();
            foreach (var follower in Followers(userId))
            {
                long number;
                if (!followNumbers.TryGetValue(follower + ">" + userId, out number))
                    followNumbers[follower + ">" + userId] = number = ++lastFollowNumber;
                numbered[follower] = number;
            }
            // An ended follow loses its number: a new follow by the same user is told again.
            foreach (var ended in followNumbers.Keys.Where(k => k.EndsWith(">" + userId) && !numbered.ContainsKey(k.Substring(0, k.IndexOf('>')))).ToList())
                followNumbers.Remove(ended);
            return numbered;
        }

        public IEnumerable<KeyValuePair<string, Dictionary<int, UserShopModel>>> Shops { get { return shops; } }

        /// <summary>The user's roadside shop, by slot index (the client keeps it beside its UserSchema, not in it).</summary>
        public Dictionary<int, UserShopModel> Shop(string userId)
        {
            Dictionary<int, UserShopModel> shop;
            if (!shops.TryGetValue(userId, out shop))
                shops[userId] = shop = new Dictionary<int, UserShopModel>();
            return shop;
        }

        /// <summary>The user's gift box, by gift id.</summary>
        public Dictionary<long, GiftInfo> Gifts(string userId)
        {
            Dictionary<long, GiftInfo> box;
            if (!gifts.TryGetValue(userId, out box))
                gifts[userId] = box = new Dictionary<long, GiftInfo>();
            return box;
        }

        /// <summary>The help requests the user has made, helped ones with their helper.</summary>
        public List<UserHelpRequestInfo> HelpRequests(string userId)
        {
            List<UserHelpRequestInfo> list;
            if (!helpRequests.TryGetValue(userId, out list))
                helpRequests[userId] = list = new List<UserHelpRequestInfo>();
            return list;
        }

        public bool NameTaken(string name, UserSchema except)
        {
            foreach (var user in users.Values)
                if (user != except && user.Info.Name == name)
                    return true;
            return false;
        }

        /// <summary>Keeps the user built by the session's first sync.</summary>
        public void Add(Session session, UserSchema user)
        {
            users[session.UserId] = user;
            session.User = user;
        }
    }
}
