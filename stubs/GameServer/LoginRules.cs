// Stand-in for the game server: its answers to the start and login actions (guest access key,
// Login, FirstSync, DataCheckInfo, FirstPolling, Polling, Reconnect). A new user is built from the
// master data's initial values: the warehouses, the starting level, money, cash and items
// (UserInitData "0"), the farm's starting facilities (FarmInitData, by facility id, which
// ConstData declares but leaves unloaded: only the server reads it) and the quests of its level. A day's
// first login brings an opened treasure box back and starts the day's count of boxes again.
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Data;
using Melvator.GameAction.Login;
using Melvator.GameAction.Reconnect.Login;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class LoginRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.RequestGuestAccessKey] = GuestAccessKey;
            rules[RequestType.Login] = Login;
            rules[RequestType.FirstSync] = FirstSync;
            rules[RequestType.DataCheckInfo] = DataCheckInfo;
            rules[RequestType.FirstPolling] = FirstPolling;
            rules[RequestType.Polling] = Polling;
            rules[RequestType.Reconnect] = Reconnect;
        }

        static ResponseBase GuestAccessKey(Call call)
        {
            return new ResponseGuestAccessKey { Result = ResultType.OK, GuestAccessKey = call.Server.Users.NewGuestAccessKey() };
        }

        static ResponseBase Login(Call call)
        {
            var action = (LoginAction)call.Action;
            if (action.SocialInfo == null || string.IsNullOrEmpty(action.SocialInfo.Uid))
                return ResultType.NotExistsUser;
            var session = call.Server.Users.Login(action.SocialInfo);
            return new ResponseLogin { Result = ResultType.OK, UserId = session.UserId, SessionId = session.Id, ServerTime = Timer.GetTimestamp() };
        }

        static ResponseBase FirstSync(Call call)
        {
            var action = (FirstSyncAction)call.Action;
            var user = call.Session.User;
            if (user == null)
            {
                user = NewUser(call.Session);
                call.Server.Users.Add(call.Session, user);
            }
            if (action.AppVersion != null)
            {
                user.ClientVersion = action.AppVersion.Version;
                user.OsType = action.AppVersion.OSType;
            }
            if (!string.IsNullOrEmpty(action.ProfileUrl))
                user.Info.ProfileUrl = action.ProfileUrl;
            long now = Timer.GetTimestamp();
            user.LoginCountToday = Timer.GetDayCount(user.LastLoginTime) == Timer.GetDayCount(now) ? user.LoginCountToday + 1 : 1;
            if (user.LoginCountToday == 1)
                NewTreasureBox(user);
            user.LoginCount++;
            LoginRewardRules.AtLogin(call, user, now);
            user.LastLoginTime = now;
            EventRules.Join(call.Server, user);

            return new ResponseFirstSync
            {
                Result = ResultType.OK,
                UserSchema = user,
                // No asset bundles: the engine stand-in loads Resources and blank placeholders.
                Assets = "{}",
                SearchCode = user.UserId,
                // The friend invite event's apply page is a plain page of this server (data/invite/apply.html).
                systemOptionUpdate = new Dictionary<string, object> { { "FriendInviteApplyURL", call.Server.Url + "/invite/apply.html" } },
                SeveralRankHasNewSticker = SeveralRankRules.HasNewSticker(call.Server.Users, user),
                GiftBox = GiftRules.All(call.Server.Users, user),
                HarvestInfo = HarvestEvent(),
                EventCoworkInfo = CoworkEvent(),
                DecoIds = ConstData.Instance.Facility.Values.Where(f => f.Type == FacilityType.Deco).Select(f => f.Id).ToList(),
            };
        }

        /// <summary>A new day's first login: the day's treasure box count starts again, and an opened box is back on the cell it
        /// stood on, when that cell is still free.</summary>
        static void NewTreasureBox(UserSchema user)
        {
            user.TreasureBoxTryOnToday = 0;
            var data = ConstData.Instance.Facility[Define.TreasureId];
            foreach (var box in user.Facility.Where(f => f.Value.DataId == Define.TreasureId && f.Value.IsStored).ToList())
                box.Value.IsStored = !user.IsLandable(box.Value.Col, box.Value.Row, data.ColSize, data.RowSize, box.Key, null);
        }

        /// <summary>A user as the master data starts one.</summary>
        public static UserSchema NewUser(Session session)
        {
            var user = new UserSchema { UserId = session.UserId, SocialInfo = session.SocialInfo };
            user.Info.JoinAt = Timer.GetTimestamp();
            foreach (var warehouse in ConstData.Instance.Warehouse.Keys)
                user.Warehouse[warehouse] = new WarehouseModel();

            UserInitData init;
            if (ConstData.Instance.UserInit.TryGetValue("0", out init))
            {
                user.Info.Level = init.Level;
                user.Info.GameMoney = init.GameMoney;
                // The total earned counts the starting money, which the profile leaves out.
                user.Status.TotalGameMoney = init.GameMoney;
                user.Info.FreeCash = init.Cash;
                if (init.Items != null)
                    foreach (var item in init.Items)
                        user.EarnItem(item.DataId, item.Count, true);
            }

            foreach (var facility in JsonStore.Load<FarmInitData>())
            {
                foreach (var position in facility.Value.Positions)
                {
                    // Obstacles are the farm scene's own objects, kept by their name ("19000001_0") and cell.
                    if (facility.Key.StartsWith(Define.ObstaclePrefix))
                    {
                        if (user.Obstacles == null) user.Obstacles = new Dictionary<string, HashSet<KeyValuePair<int, int>>>();
                        if (!user.Obstacles.ContainsKey(facility.Key)) user.Obstacles[facility.Key] = new HashSet<KeyValuePair<int, int>>();
                        user.Obstacles[facility.Key].Add(new KeyValuePair<int, int>(position.Col, position.Row));
                        continue;
                    }
                    var model = new FacilityModel { DataId = facility.Key, Rotate = position.Rotate, CreateAt = user.Info.JoinAt };
                    model.SetColRow(position.Col, position.Row);
                    // A basic building with a repair time begins broken (level 0), to be repaired.
                    var data = ConstData.Instance.Facility[facility.Key];
                    if (data.Type != FacilityType.BasicObj || data.BuildTime == 0) model.Activate();
                    user.Facility[user.NewFacilityObjectId()] = model;
                }
            }
            // The starting chickens live in the starting cage.
            var cage = user.Facility.FirstOrDefault(f => f.Value.DataId == Define.ChickenCageId).Key;
            foreach (var chicken in user.Facility.Where(f => cage != null && f.Value.DataId == Define.ChickenId))
            {
                chicken.Value.Cage = cage;
                user.Facility[cage].Livestocks.Add(chicken.Key);
            }
            user.CreateQuest();
            return user;
        }

        static ResponseBase DataCheckInfo(Call call)
        {
            var action = (DataCheckInfoAction)call.Action;
            var master = call.Server.Master;
            var response = new ResponseDataInfo { Result = ResultType.OK };
            if (action.GameDataVersion != master.Version)
                response.ZipInfo = new MasterDataZipInfo { Url = master.ZipUrl, Size = (master.ZipSize + 1023) / 1024, GameDataVersion = master.Version };
            return response;
        }

        static ResponseBase FirstPolling(Call call)
        {
            var response = new ResponseFirstPolling { Result = ResultType.OK, ServerTime = Timer.GetTimestamp(), CashDiscount = call.User.CashDiscount, UserShop = UserShopRules.Due(call), HelpRequests = call.Server.Users.HelpRequests(call.User.UserId) };
            FriendRules.Fill(call, response);
            EventRules.Fill(call, response);
            return response;
        }

        static ResponseBase Polling(Call call)
        {
            var action = (PollingAction)call.Action;
            var user = call.User;
            EventRules.Join(call.Server, user);
            var response = new ResponsePolling
            {
                Result = ResultType.OK,
                ServerTime = Timer.GetTimestamp(),
                UserSchema = action.FullSync ? user : null,
                Status = user.Status,
                Recommend = user.Recommend,
                HarvestInfo = HarvestEvent(),
                CurrentEventHarvest = user.CurrentHarvest,
                CoworkInfo = CoworkEvent(),
                CurrentEventCowork = user.CurrentCowork,
                // The cowork's points of all its users, toward its global goal.
                EventCoworkGlobalTotalEP = user.CurrentCowork == null ? 0 : call.Server.Users.All.Where(u => u.CurrentCowork != null && u.CurrentCowork.EventNumber == user.CurrentCowork.EventNumber).Sum(u => (long)u.CurrentCowork.EP),
                UserShop = UserShopRules.Due(call),
                ReceivedHelpRequests = call.Server.Users.HelpRequests(user.UserId),
                NpcQuest = user.NpcQuest,
                AdvQuest = AdvRules.Current(user),
                UpdateFriendNeedHelpRequest = HelpRules.FriendsNeedingHelp(call),
                UpdateGiftBox = GiftRules.New(call.Server.Users, user),
                GiftBoxListMaxId = user.GiftBoxListMaxId,
                OpenEventStatus = EventRules.OpenEvents(call.Server),
            };
            FriendRules.Fill(call, response);
            return response;
        }

        static ResponseBase Reconnect(Call call)
        {
            var session = call.Server.Users.Renew(call.Session);
            return new ResponseReconnect { Result = ResultType.OK, SessionId = session.Id, ServerTime = Timer.GetTimestamp() };
        }

        static EventInfo HarvestEvent()
        {
            return CurrentEvent(EventConstData.Instance.HarvestSetting.Values.Select(s => new[] { s.Id, s.TeaserStartDate, s.StartDate, s.EndDate, s.ResultEndDate }));
        }

        static EventInfo CoworkEvent()
        {
            return CurrentEvent(EventConstData.Instance.CoworkSetting.Values.Select(s => new[] { s.Id, s.TeaserStartDate, s.StartDate, s.EndDate, s.ResultEndDate }));
        }

        /// <summary>
        /// The event whose period holds now, from its settings' {Id, TeaserStartDate, StartDate,
        /// EndDate, ResultEndDate}: teaser, main, then result; none when no period holds now.
        /// </summary>
        static EventInfo CurrentEvent(IEnumerable<string[]> settings)
        {
            long now = Timer.GetTimestamp();
            foreach (var s in settings)
            {
                if (now < Timer.ParseQltDateString(s[1]) || now >= Timer.ParseQltDateString(s[4]))
                    continue;
                var state = now < Timer.ParseQltDateString(s[2]) ? EventState.Teaser : now < Timer.ParseQltDateString(s[3]) ? EventState.Main : EventState.Result;
                return new EventInfo { Number = int.Parse(s[0]), State = state };
            }
            return new EventInfo { Number = 0, State = EventState.None };
        }
    }
}
