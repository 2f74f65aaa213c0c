// Stand-in for the game server: the events. Which events are on comes from the master data's dates
// (HarvestSetting, CoworkSetting: teaser, main, result) and, for the events that the server alone
// opens (new year, friend invite, white day and the cash shop event are shipped), from its schedule, data/events.json: one
// {EventType, EventParam, StartDate, EndDate} a row, polling hands the client those open now
// (EventStatus). A user takes part in the harvest and cowork events that run at its level, and in
// the newbie event while its level lies between EventNewbieMinLevel and EventNewbieMaxLevel, for NewbieDays. The
// answers to the event actions are computed from the stored users and the master data: points by
// the game's own Event.GetEP, ranks among the stored users (a harvest group holds GroupMax users),
// rewards drawn by weight or sent to the gift box. A happy seconds touch on a followed friend's decoration
// (while HappySecondsData runs: TouchLimit touches a farm, VisitLimit farms a day) gives the toucher the
// decoration's seconds to take off its production, leaves the owner a gift coin to receive, and drops
// a new year character while that event is open; while white day is open, the day's first touch sends
// the toucher a white day random box (EventWhiteDayBoxDataId) to its gift box, opened there by
// RandomBoxRewardData's rows of its sub type drawn by weight.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvator.Data;
using Melvator.GameAction.Event;
using Melvator.GameAction.EventQuest;
using Melvator.GameAction.HappySeconds;
using Melvator.Helper;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Newtonsoft.Json.Linq;
using EventType = Melvator.Types.EventType;

namespace GameServer
{
    public static class EventRules
    {
        public const string ScheduleFile = "events.json";
        /// <summary>How many of the ranked users a ranking lists.</summary>
        const int RankingSize = 50;
        /// <summary>How many days a user's newbie event lasts from when it takes part (the stand-in's choice: no master data says).</summary>
        const int NewbieDays = 7;

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.EventHarvest_Submit] = HarvestSubmitRule;
            rules[RequestType.EventHarvest_FetchRanking] = HarvestRanking;
            rules[RequestType.EventCowork_FetchRanking] = CoworkRanking;
            rules[RequestType.EventNewYear_GetReward] = NewYearReward;
            rules[RequestType.EventFriendInvite_GetCount] = FriendInviteCount;
            rules[RequestType.EventNewbie_Submit] = NewbieSubmit;
            rules[RequestType.EventNewbie_GetReward] = NewbieReward;
            rules[RequestType.HappySeconds_Touch] = HappySecondsTouch;
            rules[RequestType.HappySeconds_Apply] = HappySecondsApply;
            rules[RequestType.HappySeconds_ReceiveAll] = HappySecondsReceiveAll;
        }

        /// <summary>Takes the user into the harvest and cowork events that run now at its level, and into the newbie event at its levels; sets its happy seconds counts of the day.</summary>
        public static void Join(Server server, UserSchema user)
        {
            long now = Timer.GetTimestamp();
            var info = new EventInfo();
            int latest = 0;
            var harvest = Event.GetLatestHarvestState(null, now, ref info, ref latest);
            if (harvest != null && (int)user.Info.Level >= harvest.UnlockLevel && (user.CurrentHarvest == null || user.CurrentHarvest.EventNumber != info.Number))
            {
                int joined = server.Users.All.Count(u => u.CurrentHarvest != null && u.CurrentHarvest.EventNumber == info.Number);
                user.CurrentHarvest = new HarvestInfo(info.Number, (joined / System.Math.Max(1, harvest.GroupMax) + 1).ToString());
            }
            var cowork = Event.GetLatestCoworkState(null, now, ref info, ref latest);
            if (cowork != null && (int)user.Info.Level >= cowork.UnlockLevel && (user.CurrentCowork == null || user.CurrentCowork.EventNumber != info.Number))
                user.CurrentCowork = new CoworkInfo(info.Number);
            int level = (int)user.Info.Level;
            if (user.EventNewbie == null && level >= SettingData.GetSettingValueAsInteger("EventNewbieMinLevel", 3) && level <= SettingData.GetSettingValueAsInteger("EventNewbieMaxLevel", 4))
                user.EventNewbie = new EventNewbieInfo();
            if (user.EventNewbie != null && user.EventNewbie.EndAt == 0)
                user.EventNewbie.EndAt = now + NewbieDays * 86400L;
            MonthlyQuestRules.Give(server, user);
            var data = HappySecondsHelper.SelectData();
            user.HappySecondsTouchCountOnToday = TouchesToday(server, user.UserId).GroupBy(t => t.Owner).ToDictionary(g => g.Key, g => g.Count());
            user.HappySecondsRemainCountOnToday = data == null ? 0 : data.VisitLimit + user.HappySecondsAddCountOnToday - user.HappySecondsTouchCountOnToday.Count;
        }

        /// <summary>The events of the schedule that are open now.</summary>
        public static List<EventStatus> OpenEvents(Server server)
        {
            var list = new List<EventStatus>();
            string file = Path.Combine(server.Master.Folder, ScheduleFile);
            if (!File.Exists(file))
                return list;
            long now = Timer.GetTimestamp();
            foreach (JObject row in JArray.Parse(File.ReadAllText(file)))
            {
                var status = new EventStatus
                {
                    EventType = (EventType)System.Enum.Parse(typeof(EventType), (string)row["EventType"]),
                    EventParam = (int?)row["EventParam"] ?? 0,
                    StartAt = Timer.ParseQltDateString((string)row["StartDate"]),
                    EndAt = Timer.ParseQltDateString((string)row["EndDate"]),
                };
                if (status.StartAt <= now && now < status.EndAt)
                    list.Add(status);
            }
            return list;
        }

        static bool IsOpen(Server server, EventType type)
        {
            return OpenEvents(server).Any(e => e.EventType == type);
        }

        /// <summary>The harvest event in its main period, or null.</summary>
        static HarvestSettingData HarvestMain(out int number)
        {
            var info = new EventInfo();
            int latest = 0;
            var setting = Event.GetLatestHarvestState(null, Timer.GetTimestamp(), ref info, ref latest);
            number = info.Number;
            return info.State == EventState.Main ? setting : null;
        }

        /// <summary>Hands in items from the event's facilities: their points (Event.GetEP) count toward the user's ranks, and the point rewards passed go to the gift box.</summary>
        static ResponseBase HarvestSubmitRule(Call call)
        {
            var action = (HarvestSubmit)call.Action;
            var user = call.User;
            int number;
            var setting = HarvestMain(out number);
            if (setting == null || user.CurrentHarvest == null || user.CurrentHarvest.EventNumber != number)
                return ResultType.ExceedTimeLimit;
            if (action.Items == null || action.Items.Count == 0)
                return ResultType.Invalid;
            foreach (var item in action.Items)
            {
                ItemData data;
                if (item.Count <= 0 || !ConstData.Instance.Item.TryGetValue(item.DataId ?? string.Empty, out data) || !Event.IsEventFacility(data.FacilityId ?? string.Empty, setting))
                    return ResultType.Invalid;
                if (user.GetItemCount(item.DataId) < action.Items.Where(i => i.DataId == item.DataId).Sum(i => i.Count))
                    return ResultType.NotEnoughItem;
            }

            BonusInfo submitInfo, boostDecoInfo;
            var points = Event.GetEP(call.Context, action.Items, number, out submitInfo, out boostDecoInfo);
            var response = new ResponseEventHarvestSubmit { Result = ResultType.OK, SubmitInfo = submitInfo, BoostDecoInfo = boostDecoInfo, EPInfo = new EPDetail(), UpdateGiftBox = new Dictionary<long, GiftInfo>() };
            foreach (var item in action.Items)
            {
                user.SpendItem(item.DataId, item.Count);
                response.SetSpendItem(item.DataId, item.Count);
            }
            var current = user.CurrentHarvest;
            response.EPInfo.EPTotalPrev = current.EP;
            foreach (var ep in points)
            {
                response.EPInfo.EPBasic += ep.EPBasic;
                response.EPInfo.EPSubmit += ep.EPSubmit;
                response.EPInfo.EPBoostDeco += ep.EPBoostDeco;
                current.SubmitItemCount += ep.Count;
            }
            current.EP += response.EPInfo.GetEPTotal();
            foreach (var reward in EventConstData.Instance.HarvestEPReward.FindAll(r => r.EventId == number && r.NeedEP > response.EPInfo.EPTotalPrev && r.NeedEP <= current.EP))
            {
                var gift = new DataInfo { ObjectType = reward.RewardType, DataId = reward.RewardId, Count = reward.RewardCount };
                response.EPInfo.Rewards.Add(gift);
                Gift(call, user, gift, response.UpdateGiftBox);
            }
            Rank(call.Server, current);
            response.EP = current.EP;
            response.GroupRank = current.RankGroup;
            response.WorldRank = current.RankWorld;
            response.SubmitItemCount = current.SubmitItemCount;
            response.WorldRankPercent = current.WorldRankPercent;
            response.WorldRankShowType = current.WorldRankShowType;
            response.GroupRankShowType = current.GroupRankShowType;
            return response;
        }

        /// <summary>The users of the harvest event with points, most first; a group's alone when a group is given.</summary>
        static List<UserSchema> HarvestRanked(Server server, int number, string group)
        {
            return server.Users.All.Where(u => u.CurrentHarvest != null && u.CurrentHarvest.EventNumber == number && u.CurrentHarvest.EP > 0 && (group == null || u.CurrentHarvest.GroupId == group))
                .OrderByDescending(u => u.CurrentHarvest.EP).ToList();
        }

        /// <summary>Sets the user's world and group ranks (by count, with its percentile among the world) from the stored users.</summary>
        static void Rank(Server server, HarvestInfo current)
        {
            var world = HarvestRanked(server, current.EventNumber, null);
            var group = HarvestRanked(server, current.EventNumber, current.GroupId);
            current.RankWorld = world.FindIndex(u => u.CurrentHarvest == current) + 1;
            current.RankGroup = group.FindIndex(u => u.CurrentHarvest == current) + 1;
            current.WorldRankPercent = current.RankWorld > 0 ? (current.RankWorld * 100 + world.Count - 1) / world.Count : 0;
            current.WorldRankShowType = current.GroupRankShowType = current.EP > 0 ? RankShowType.Count : RankShowType.NoScore;
        }

        static List<EventUserPartInfo> Ranking(IEnumerable<UserSchema> users, System.Func<UserSchema, int> points, System.Func<UserSchema, int> count)
        {
            return users.Take(RankingSize)
                .Select((u, i) => new EventUserPartInfo { userInfo = new UserPartInfo(u, false), EPTotal = points(u), SubmitItemCount = count(u), Rank = i + 1 }).ToList();
        }

        static ResponseBase HarvestRanking(Call call)
        {
            var current = call.User.CurrentHarvest;
            var action = (HarvestFetchRanking)call.Action;
            if (current == null || action.EventInfo == null || action.EventInfo.Number != current.EventNumber)
                return ResultType.ExceedTimeLimit;
            Rank(call.Server, current);
            return new ResponseEventHarvestRanking
            {
                Result = ResultType.OK,
                WorldUserInfo = Ranking(HarvestRanked(call.Server, current.EventNumber, null), u => u.CurrentHarvest.EP, u => u.CurrentHarvest.SubmitItemCount),
                GroupUserInfo = Ranking(HarvestRanked(call.Server, current.EventNumber, current.GroupId), u => u.CurrentHarvest.EP, u => u.CurrentHarvest.SubmitItemCount),
                MyWorldRank = current.RankWorld,
                MyGroupRank = current.RankGroup,
                WorldRankPercent = current.WorldRankPercent,
                WorldRankShowType = current.WorldRankShowType,
                GroupRankShowType = current.GroupRankShowType,
            };
        }

        static ResponseBase CoworkRanking(Call call)
        {
            var current = call.User.CurrentCowork;
            var action = (CoworkFetchRanking)call.Action;
            if (current == null || action.EventInfo == null || action.EventInfo.Number != current.EventNumber)
                return ResultType.ExceedTimeLimit;
            var ranked = call.Server.Users.All.Where(u => u.CurrentCowork != null && u.CurrentCowork.EventNumber == current.EventNumber && u.CurrentCowork.EP > 0)
                .OrderByDescending(u => u.CurrentCowork.EP).ToList();
            int rank = ranked.FindIndex(u => u.CurrentCowork == current) + 1;
            current.Rank = rank > 0 ? rank : -1;
            current.RankPercent = rank > 0 ? (rank * 100 + ranked.Count - 1) / ranked.Count : 0;
            current.RankShowType = rank > 0 ? RankShowType.Count : RankShowType.NoScore;
            return new ResponseSeveralRank
            {
                Result = ResultType.OK,
                MyScore = current.EP,
                MyRank = current.Rank,
                MyRankPercent = current.RankPercent,
                RankShowType = current.RankShowType,
                UserInfo = Ranking(ranked, u => u.CurrentCowork.EP, u => u.CurrentCowork.SubmitCount),
            };
        }

        /// <summary>Trades one of each new year character for a reward drawn by weight (EventNewYearWeightData).</summary>
        static ResponseBase NewYearReward(Call call)
        {
            var user = call.User;
            if (!IsOpen(call.Server, EventType.NewYear))
                return ResultType.ExceedTimeLimit;
            int count = SettingData.GetSettingValueAsInteger("EventNewYearCharacterCount", 12);
            for (int i = 0; i < count; i++)
                if (!user.EventNewYear.ContainsKey(i) || user.EventNewYear[i] <= 0)
                    return ResultType.NotEnoughItem;
            var selector = new WeightedSelector<EventNewYearWeightData>();
            foreach (var row in EventConstData.Instance.EventNewYearWeight.Values)
                selector.Add(row, row.Weight);
            if (selector.GetCount() == 0)
                return ResultType.Invalid;
            var drawn = selector.Select();
            for (int i = 0; i < count; i++)
                user.EventNewYear[i]--;
            user.EventNewYearCompleteCount++;
            var response = new ResponseEventNewYear { Result = ResultType.OK, EventNewYear = user.EventNewYear, EventNewYearCompleteCount = user.EventNewYearCompleteCount };
            response.Reward = new DataInfo { ObjectType = drawn.RewardType, DataId = drawn.RewardId, Count = drawn.RewardCount };
            Give(call, response, response.Reward);
            return response;
        }

        /// <summary>The friends this user has invited.</summary>
        static ResponseBase FriendInviteCount(Call call)
        {
            return new ResponseEventFriendInviteCount { Result = ResultType.OK, FriendCountByInvitedMe = call.User.InvitedKakaoUser.Count };
        }

        /// <summary>
        /// Hands items in to the newbie mission (CheckMission counts them); a filled mission moves on to the next, since
        /// a submit mission has no complete button. Each item earns its production exp and price; the client takes the user as it stands.
        /// </summary>
        static ResponseBase NewbieSubmit(Call call)
        {
            var action = (EventNewbieSubmitAction)call.Action;
            var user = call.User;
            var info = user.EventNewbie;
            if (info == null || info.IsCompleted)
                return ResultType.ExceedTimeLimit;
            EventNewbieData mission;
            ItemData item;
            if (!ConstData.Instance.EventNewbie.TryGetValue(info.Step + 1, out mission) || mission.Type != NewbieDataType.Mission || mission.MissionType != MissionType.EventQuestSubmit
                || mission.DataId != action.ItemId || action.Count <= 0 || action.Count > mission.Count - info.Count || !ConstData.Instance.Item.TryGetValue(action.ItemId, out item))
                return ResultType.Invalid;
            if (!user.SpendItem(action.ItemId, action.Count))
                return ResultType.NotEnoughItem;
            var response = new ResponseBase(ResultType.OK);
            response.SetSpendItem(action.ItemId, action.Count);
            user.CheckMission(MissionType.EventQuestSubmit, action.ItemId, action.Count);
            if (info.Count >= mission.Count)
            {
                info.Step++;
                info.Count = 0;
            }
            call.Context.FullSync = true;
            response.EarnedGameMoney = item.GameMoneyDefault * action.Count;
            user.EarnCurrency("10100000", response.EarnedGameMoney);
            response.SetEarnCurrency("10100000", response.EarnedGameMoney);
            response.EarnedExp = item.ProductionExp * action.Count;
            response.EarnedLevel = user.EarnExp(response.EarnedExp, call.Context, response);
            response.IncrExp = response.EarnedExp;
            return response;
        }

        /// <summary>Once every mission is done, the newbie rewards go to the gift box.</summary>
        static ResponseBase NewbieReward(Call call)
        {
            var user = call.User;
            var info = user.EventNewbie;
            if (info == null || info.IsCompleted)
                return ResultType.AlreadyCompleted;
            if (info.Step < ConstData.Instance.EventNewbie.FindAll(x => x.Type == NewbieDataType.Mission).Count)
                return ResultType.Invalid;
            info.IsCompleted = true;
            foreach (var reward in ConstData.Instance.EventNewbie.FindAll(x => x.Type == NewbieDataType.Reward).OrderBy(x => x.Id))
                Gift(call, user, new DataInfo { ObjectType = reward.RewardType, DataId = reward.DataId, Count = reward.Count }, null);
            return ResultType.OK;
        }

        /// <summary>A gift from the game to the user's gift box.</summary>
        internal static void Gift(Call call, UserSchema user, DataInfo reward, Dictionary<long, GiftInfo> update, GiftType type = GiftType.EventQuest)
        {
            var box = call.Server.Users.Gifts(user.UserId);
            long id = box.Count == 0 ? 1 : box.Keys.Max() + 1;
            box[id] = new GiftInfo
            {
                Uid = id.ToString(),
                CreatedAt = Timer.GetTimestamp(),
                GiftType = type,
                GiftData = new GiftDataInfo { ObjectType = reward.ObjectType, DataId = reward.DataId, Count = reward.Count },
            };
            if (update != null)
                update[id] = box[id];
        }

        /// <summary>Gives the reward at once, and tells the client what it earned: a random box is opened, and what it held (returned) is given.</summary>
        public static DataInfo Give(Call call, ResponseBase response, DataInfo reward)
        {
            var user = call.User;
            switch (reward.ObjectType)
            {
                case ObjectType.Various:
                    var selector = new WeightedSelector<RandomBoxRewardData>();
                    foreach (var row in ConstData.Instance.RandomBoxReward.FindAll(x => x.SubType == VariousTypeHelper.GetSubType(reward.DataId) && x.LogicIdx == VariousTypeHelper.GetLogicIdx(reward.DataId)))
                        selector.Add(row, row.Weight);
                    if (selector.GetCount() == 0)
                        return reward;
                    var drawn = selector.Select();
                    return Give(call, response, new DataInfo { ObjectType = drawn.RewardType, DataId = drawn.RewardId, Count = drawn.RewardCount });
                case ObjectType.Cash:
                    CashHelper.GetHelper().EarnCash(call.Context, reward.Count, CashHelper.FreeCashEarnType.HARVEST_REWARD);
                    response.SetEarnCurrency("10200000", reward.Count);
                    break;
                case ObjectType.Currency:
                    user.EarnCurrency(reward.DataId, reward.Count);
                    response.SetEarnCurrency(reward.DataId, reward.Count);
                    break;
                case ObjectType.Item:
                    user.EarnItem(reward.DataId, reward.Count, true);
                    response.SetEarnItem(reward.DataId, reward.Count);
                    break;
                case ObjectType.Exp:
                    user.EarnExp(reward.Count, call.Context, response);
                    response.IncrExp = reward.Count;
                    break;
                case ObjectType.Facility:
                    user.EarnDeco(reward.DataId, reward.Count);
                    break;
            }
            return reward;
        }
        /// <summary>A happy seconds touch: the toucher's record (its seconds, Used once applied) and the owner's (ReceivedAt once its gift coin is taken).</summary>
        class Touch
        {
            public string Toucher, Owner;
            public HappySecondsInfo Given, Received;
            public bool WhiteDayBox;
        }

        static readonly ConditionalWeakTable<UserStore, List<Touch>> touches = new ConditionalWeakTable<UserStore, List<Touch>>();

        static List<Touch> Touches(Server server)
        {
            return touches.GetOrCreateValue(server.Users);
        }

        static List<Touch> TouchesToday(Server server, string toucher)
        {
            int today = Timer.GetDayCount(Timer.GetTimestamp());
            return Touches(server).Where(t => t.Toucher == toucher && Timer.GetDayCount(t.Given.CreatedAt) == today).ToList();
        }

        /// <summary>The first polling's happy seconds: the touches the user made today, and those on its farm.</summary>
        public static void Fill(Call call, ResponseFirstPolling response)
        {
            response.TodayHappySecondsInfos = TouchesToday(call.Server, call.User.UserId).Select(t => t.Given).ToList();
            response.HappySecondsReceived = Touches(call.Server).Where(t => t.Owner == call.User.UserId).Select(t => t.Received).ToList();
        }

        static ResponseBase HappySecondsTouch(Call call)
        {
            var action = (HappySecondsTouchAction)call.Action;
            var user = call.User;
            var data = HappySecondsHelper.SelectData();
            if (data == null)
                return ResultType.ExceedTimeLimit;
            var owner = call.Server.Users.FindUser(action.FriendUserId ?? string.Empty);
            if (owner == null)
                return ResultType.NotExistsUser;
            if ((int)user.Info.Level < HappySecondsHelper.UnlockLevel || !call.Server.Users.Follows(user.UserId).Contains(owner.UserId))
                return ResultType.Invalid;
            var today = TouchesToday(call.Server, user.UserId);
            int touched = today.Count(t => t.Owner == owner.UserId);
            int visits = data.VisitLimit + user.HappySecondsAddCountOnToday - today.Select(t => t.Owner).Distinct().Count();
            if (touched >= data.TouchLimit || (touched == 0 && visits <= 0))
                return ResultType.ExceedCountLimit;

            long now = Timer.GetTimestamp();
            long key = Touches(call.Server).Count + 1;
            int seconds = HappySecondsHelper.CalcReduceTime(action.DataId ?? string.Empty);
            var touch = new Touch
            {
                Toucher = user.UserId,
                Owner = owner.UserId,
                Given = new HappySecondsInfo { Key = key, FriendUserId = owner.UserId, ObjectId = action.ObjectId, DataId = action.DataId, Seconds = seconds, CreatedAt = now },
                Received = new HappySecondsInfo { Key = key, FriendUserId = user.UserId, ObjectId = action.ObjectId, DataId = action.DataId, Seconds = seconds, CreatedAt = now },
            };
            Touches(call.Server).Add(touch);
            user.HappySecondsTouchCountOnToday[owner.UserId] = touched + 1;
            user.HappySecondsRemainCountOnToday = touched == 0 ? visits - 1 : visits;
            user.CheckMission(MissionType.HappySecondTouch, null, 1);
            SeveralRankRules.Count(user, SeveralRankType.GetHappySeconds, seconds);

            var response = new ResponseHappySeconds
            {
                Result = ResultType.OK,
                UpdateHappySeconds = new List<HappySecondsInfo> { touch.Given },
                HappySecondsRemainCountOnToday = user.HappySecondsRemainCountOnToday,
                HappySecondsTouchCountOnToday = user.HappySecondsTouchCountOnToday,
                EventNewYearCharacter = -1,
            };
            if (IsOpen(call.Server, EventType.NewYear))
            {
                int character = RandomHelper.Instance.Next(SettingData.GetSettingValueAsInteger("EventNewYearCharacterCount", 12));
                int count;
                user.EventNewYear.TryGetValue(character, out count);
                user.EventNewYear[character] = count + 1;
                response.EventNewYearCharacter = character;
                response.EventNewYear = user.EventNewYear;
            }
            if (IsOpen(call.Server, EventType.WhiteDay) && !today.Any(t => t.WhiteDayBox))
            {
                touch.WhiteDayBox = response.IsGetWhiteDayRandomBox = true;
                Gift(call, user, new DataInfo { ObjectType = ObjectType.Various, DataId = SettingData.GetSettingValue("EventWhiteDayBoxDataId", "19100000").Trim(), Count = 1 }, null, GiftType.Service);
            }
            return response;
        }

        /// <summary>Takes the seconds of today's touches not applied yet off the user's production.</summary>
        static ResponseBase HappySecondsApply(Call call)
        {
            var unused = TouchesToday(call.Server, call.User.UserId).Where(t => !t.Given.Used).Select(t => t.Given).ToList();
            int reduce = unused.Sum(t => t.Seconds);
            unused.ForEach(t => t.Used = true);
            HappySecondsHelper.ApplyHappySecondsReduceTime(call.User, reduce);
            return new ResponseHappySeconds { Result = ResultType.OK, ReduceTime = reduce, UpdateHappySeconds = unused, EventNewYearCharacter = -1 };
        }

        /// <summary>Receives the touches waiting on the user's farm, a gift coin each, which the answer hands the client.</summary>
        static ResponseBase HappySecondsReceiveAll(Call call)
        {
            long now = Timer.GetTimestamp();
            var waiting = Touches(call.Server).Where(t => t.Owner == call.User.UserId && t.Received.ReceivedAt == 0)
                .Take(SettingData.GetSettingValueAsInteger("HappySecondsReceiveAllCount", 30)).Select(t => t.Received).ToList();
            foreach (var info in waiting)
            {
                info.ReceivedAt = now;
                call.User.EarnCurrency(HappySecondsReceiveAction.GiftCoinId, 1, "happyseconds_receive");
            }
            var response = new ResponseHappySeconds { Result = ResultType.OK, UpdateHappySeconds = waiting, EventNewYearCharacter = -1 };
            response.SetEarnCurrency(HappySecondsReceiveAction.GiftCoinId, waiting.Count);
            return response;
        }
    }
}
