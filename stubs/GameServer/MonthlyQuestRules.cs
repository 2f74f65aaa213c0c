// Stand-in for the game server: the monthly event quest. No master data table defines it, so the
// quests are the server's own, data/monthly/quests.json: one {Id, StartDate, EndDate, Missions,
// Rewards} a row, Missions as QuestMissionData and Rewards one list of RewardData a mission. A user
// whose farm holds the special storage takes the quest that runs now (at login and polling, and when
// it buys the storage). Its missions go one after the other: items are handed in toward the current
// one, paid with their game money and exp as the newbie event pays, and a full mission's rewards go
// to the gift box once.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melvator;
using Melvator.Data;
using Melvator.GameAction.EventQuest;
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
    public static class MonthlyQuestRules
    {
        public const string QuestsFile = "monthly/quests.json";

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.EventQuestMonthly_New] = New;
            rules[RequestType.EventQuestMonthly_Submit] = Submit;
            rules[RequestType.EventQuestMonthly_GetReward] = GetReward;
        }

        /// <summary>Gives a user that owns the special storage the quest that runs now, unless it has it already; one whose quest has ended keeps none.</summary>
        public static void Give(Server server, UserSchema user)
        {
            if (!user.IsFacilityExist(Define.SpecialStorageId))
                return;
            string file = Path.Combine(server.Master.Folder, QuestsFile);
            long now = Timer.GetTimestamp();
            var row = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).Cast<JObject>().FirstOrDefault(r =>
                Timer.ParseQltDateString((string)r["StartDate"]) <= now && now < Timer.ParseQltDateString((string)r["EndDate"])) : null;
            if (row == null)
            {
                user.EventQuestMonthly = null;
                return;
            }
            if (user.EventQuestMonthly != null && user.EventQuestMonthly.Id == (int)row["Id"])
                return;
            var info = new EventQuestMonthlyInfo((int)row["Id"], (int)EventType.EventQuestMonthly)
            {
                StartAt = Timer.ParseQltDateString((string)row["StartDate"]),
                EndAt = Timer.ParseQltDateString((string)row["EndDate"]),
                Missions = row["Missions"].ToObject<List<QuestMissionData>>(),
                Rewards = row["Rewards"].ToObject<List<List<RewardData>>>(),
            };
            info.Progress = info.Missions.Select(m => 0).ToList();
            user.EventQuestMonthly = info;
        }

        static ResponseBase QuestResponse(UserSchema user, ResultType result = ResultType.OK)
        {
            return new ResponseQuestList { Result = result, EventQuestMonthly = user.EventQuestMonthly };
        }

        /// <summary>The quest that runs now, for a user that has just bought the special storage.</summary>
        static ResponseBase New(Call call)
        {
            if (!call.User.IsFacilityExist(Define.SpecialStorageId))
                return ResultType.NotExistsModel;
            Give(call.Server, call.User);
            return QuestResponse(call.User);
        }

        /// <summary>Hands in items of the current mission's item, no more than it still needs.</summary>
        static ResponseBase Submit(Call call)
        {
            var action = (EventQuestMonthlySubmitAction)call.Action;
            var user = call.User;
            var info = user.EventQuestMonthly;
            if (info == null || Timer.GetTimestamp() >= info.EndAt)
                return ResultType.ExceedTimeLimit;
            ItemData item;
            if (action.MissionIdx != info.GetCurrentStep() || action.MissionIdx >= info.Missions.Count || info.IsComplete(action.MissionIdx)
                || info.Missions[action.MissionIdx].ParamId != action.ItemId || action.Count <= 0
                || action.Count > info.Missions[action.MissionIdx].Count - info.Progress[action.MissionIdx] || !ConstData.Instance.Item.TryGetValue(action.ItemId, out item))
                return ResultType.Invalid;
            if (!user.SpendItem(action.ItemId, action.Count))
                return ResultType.NotEnoughItem;
            var response = (ResponseQuestList)QuestResponse(user);
            response.SetSpendItem(action.ItemId, action.Count);
            info.OnProgress(action.MissionIdx, action.Count);
            user.CheckMission(MissionType.EventQuestSubmit, action.ItemId, action.Count);
            call.Context.FullSync = true;
            response.EarnedGameMoney = item.GameMoneyDefault * action.Count;
            user.EarnCurrency("10100000", response.EarnedGameMoney);
            response.SetEarnCurrency("10100000", response.EarnedGameMoney);
            response.EarnedExp = item.ProductionExp * action.Count;
            response.EarnedLevel = user.EarnExp(response.EarnedExp, call.Context, response);
            response.IncrExp = response.EarnedExp;
            return response;
        }

        /// <summary>Sends a full mission's rewards to the gift box, once.</summary>
        static ResponseBase GetReward(Call call)
        {
            var action = (EventQuestMonthlyGetRewardAction)call.Action;
            var user = call.User;
            var info = user.EventQuestMonthly;
            if (info == null)
                return ResultType.ExceedTimeLimit;
            if (info.IsRewardReceived(action.MissionIdx))
                return ResultType.AlreadyCompleted;
            if (!info.IsComplete(action.MissionIdx))
                return ResultType.Invalid;
            info.RewardReceived[action.MissionIdx] = true;
            foreach (var reward in info.Rewards[action.MissionIdx])
                EventRules.Gift(call, user, new DataInfo { ObjectType = reward.Type, DataId = reward.DataId, Count = reward.Count }, null);
            return QuestResponse(user);
        }
    }
}
