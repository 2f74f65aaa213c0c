// Stand-in for the game server: its answers to the adventure (airship) actions, which only the server
// decides. The adventure is open from the level AdvUnlockLevel. A quest is drawn from the AdvQuestData row
// of the user's level: its order count by Cntprobability (weight i for i + 1 orders), each order a crop,
// food, fruit or livestock product unlocked at that level whose kind has a max count (1 to that count),
// rewarding its production exp and default price; the quest gives the orders' exp, MinReward to MaxReward
// game money, one point of a melvator point (picked by MelvatorPointWeight over the MelvatorPoint currencies)
// per order, and an AdvRewardData item by weight; a worker that goes along does its adventure work (its reward
// by MelvatorRewardData, as its work's reward gives it). The airship stays AdvQuestTime seconds; the next one
// comes AdvWaitTime seconds after a quest is completed, given up or has run out, or at once for the cash
// of the time left. The dock counts as repaired from the first quest on. The ranking counts each user's
// completed adventures.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction.Adv;
using Melvator.GameAction.ShopMelvator;
using Melvator.GameAction.User;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class AdvRules
    {
        static readonly Random random = new Random();

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Adv_FirstCreate] = FirstCreate;
            rules[RequestType.Adv_PartlyComplete] = PartlyComplete;
            rules[RequestType.Adv_Complete] = Complete;
            rules[RequestType.Adv_Abort] = Abort;
            rules[RequestType.Adv_InstanceCall] = InstanceCall;
            rules[RequestType.Adv_HelpRequest] = HelpRequest;
            rules[RequestType.Adv_FetchRank] = FetchRank;
        }

        /// <summary>The user's quest, a new one on its way when its time has run out.</summary>
        public static AdvInfo Current(UserSchema user)
        {
            if (user.AdvQuest != null && Timer.GetTimestamp() >= user.AdvQuest.EndAt)
                user.AdvQuest = Next(user, false);
            return user.AdvQuest;
        }

        static ResponseBase FirstCreate(Call call)
        {
            var user = call.User;
            if (user.Info.Level < SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14))
                return ResultType.UnlockLevel;
            if (user.AdvQuest == null)
                user.AdvQuest = NewQuest(user, 1, Timer.GetTimestamp());
            user.AdvDockRepiarIsComplete = true;
            call.Context.FullSync = true;
            return new ResponseAdvQuest { Result = ResultType.OK, AdvQuest = user.AdvQuest };
        }

        static ResponseBase PartlyComplete(Call call)
        {
            var action = (AdvPartlyCompleteAction)call.Action;
            var user = call.User;
            var owner = string.IsNullOrEmpty(action.FriendUid) ? user : call.Server.Users.FindUser(action.FriendUid);
            if (owner == null)
                return ResultType.NotExistsUser;
            var quest = Current(owner);
            if (quest == null || quest.AdvId != action.AdvId || !quest.IsInProgress())
                return ResultType.ExpiredPeriod;
            if (action.Index < 0 || action.Index >= quest.Orders.Count)
                return ResultType.Invalid;
            var order = quest.Orders[action.Index];
            var response = new ResponseAdvQuest { AdvQuest = quest, UserInfo = order.HelpedUserInfo };
            if (order.IsCompleted)
            {
                response.Result = ResultType.AlreadyCompleted;
                response.IsAlreadyCompleted = true;
                return response;
            }

            int lack = action.Material != null && action.Material.ContainsKey(order.DataId) ? action.Material[order.DataId] : 0;
            if (user.GetItemCount(order.DataId) + lack < order.Count)
                return ResultType.NotEnoughItem;
            if (lack > 0)
            {
                var bought = new BuyResourceAction(call.Context, new Dictionary<string, int> { { order.DataId, lack } }).Execute();
                if (bought.IsError())
                    return bought.Result;
                response.SetSpendCurrency("10200000", bought.SpendCash);
            }
            user.SpendItem(order.DataId, order.Count);
            if (order.Count > lack)
                response.SetSpendItem(order.DataId, order.Count - lack);

            order.IsCompleted = true;
            order.HelpedUserInfo = new UserPartInfo(user, false);
            response.UserInfo = order.HelpedUserInfo;
            if (owner != user)
                HelpRules.Helped(call.Server.Users, owner, HelpRequestType.Adventure, string.Format("{0}:{1}", quest.AdvId, action.Index), user);
            user.EarnCurrency("10100000", order.RewardGameMoney);
            response.SetEarnCurrency("10100000", order.RewardGameMoney);
            response.EarnedLevel = user.EarnExp(order.RewardExp, call.Context, response);
            response.IncrExp = order.RewardExp;
            response.Result = ResultType.OK;
            return response;
        }

        static ResponseBase Complete(Call call)
        {
            var action = (AdvCompleteAction)call.Action;
            var user = call.User;
            var quest = user.AdvQuest;
            if (quest == null || !quest.IsInProgress())
                return ResultType.Invalid;
            if (Timer.GetTimestamp() >= quest.EndAt)
            {
                Current(user);
                return ResultType.ExceedTimeLimit;
            }
            if (!quest.IsCompletedAll())
                return ResultType.Invalid;
            var response = new ResponseAdvQuest();
            if (!string.IsNullOrEmpty(action.MelvatorObjectId))
            {
                if (user.Qltons == null || !user.Qltons.ContainsKey(action.MelvatorObjectId))
                    return ResultType.NotExistsModel;
                // The worker's adventure work, as its work's reward gives it: its kind's reward, energy spent and exp earned.
                var work = new MelvatorActionRewardAction(call.Context, action.MelvatorObjectId).Execute();
                if (work.IsError())
                    return work.Result;
                var done = (ResponseMelvatorReward)work;
                response.Melvator = user.Qltons[action.MelvatorObjectId];
                response.Exp = done.Exp;
                response.Energy = done.Energy;
                response.Reward = done.Reward;
                if (done.Reward != null && done.Reward.ObjectType == ObjectType.Item)
                    response.SetEarnItem(done.Reward.DataId, done.Reward.Count);
                else if (done.Reward != null && done.Reward.ObjectType == ObjectType.Exp)
                    response.IncrExp = done.Reward.Count;
                else if (done.Reward != null)
                    response.SetEarnCurrency(done.Reward.ObjectType == ObjectType.Cash ? "10200000" : done.Reward.DataId, done.Reward.Count);
            }

            user.EarnCurrency("10100000", quest.RewardGameMoney);
            response.SetEarnCurrency("10100000", quest.RewardGameMoney);
            user.EarnCurrency(quest.RewardMelvatorPointId, quest.RewardMelvatorPoint);
            response.SetEarnCurrency(quest.RewardMelvatorPointId, quest.RewardMelvatorPoint);
            if (quest.RewardSpecial != null)
            {
                user.EarnItem(quest.RewardSpecial.DataId, quest.RewardSpecial.Count, true);
                response.SetEarnItem(quest.RewardSpecial.DataId, quest.RewardSpecial.Count);
            }
            response.EarnedLevel = user.EarnExp(quest.RewardExp, call.Context, response);
            response.IncrExp += quest.RewardExp;
            int score;
            var scores = call.Server.Users.AdvScores;
            scores.TryGetValue(user.UserId, out score);
            scores[user.UserId] = score + 1;
            SeveralRankRules.Count(user, SeveralRankType.AdvScore, 1);

            user.AdvQuest = Next(user, true);
            response.AdvQuest = user.AdvQuest;
            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>Gives up a quest none of whose orders is filled; the next airship is on its way.</summary>
        static ResponseBase Abort(Call call)
        {
            var user = call.User;
            var quest = Current(user);
            if (quest == null || !quest.IsInProgress() || quest.Orders.Any(o => o.IsCompleted))
                return ResultType.Invalid;
            user.AdvQuest = Next(user, false);
            return new ResponseAdvQuest { Result = ResultType.OK, AdvQuest = user.AdvQuest };
        }

        /// <summary>Calls the waiting airship at once, for the cash of the time left.</summary>
        static ResponseBase InstanceCall(Call call)
        {
            var user = call.User;
            var quest = Current(user);
            long now = Timer.GetTimestamp();
            if (quest == null || quest.IsInProgress())
                return ResultType.AlreadyCompleted;
            int cash = Calculator.TimeToCashValue((int)(quest.StartedAt - now));
            if (cash > 0 && !CashHelper.GetHelper().SpendCash(call.Context, cash, CashHelper.CashSpendType.AD_REFRESH))
                return ResultType.NotEnoughCash;
            var response = new ResponseAdvQuest { Result = ResultType.OK, AdvQuest = quest };
            response.SetSpendCurrency("10200000", cash);
            quest.EndAt = now + (quest.EndAt - quest.StartedAt);
            quest.StartedAt = now;
            return response;
        }

        /// <summary>Asks the followers for help with one order ("AdvId:index").</summary>
        static ResponseBase HelpRequest(Call call)
        {
            var action = (AdvHelpRequestAction)call.Action;
            var user = call.User;
            var quest = Current(user);
            var param = (action.HelpParamValue ?? string.Empty).Split(':');
            int advId, index;
            if (quest == null || param.Length != 2 || !int.TryParse(param[0], out advId) || !int.TryParse(param[1], out index)
                || advId != quest.AdvId || index < 0 || index >= quest.Orders.Count)
                return ResultType.Invalid;
            if (!quest.IsInProgress())
                return ResultType.ExceedTimeLimit;
            if (quest.Orders[index].IsCompleted)
                return ResultType.AlreadyCompleted;
            var requests = call.Server.Users.HelpRequests(user.UserId);
            if (requests.Any(r => r.HelpRequestType == HelpRequestType.Adventure && r.HelpParamValue == action.HelpParamValue))
                return ResultType.AlreadyHelped;
            requests.Add(new UserHelpRequestInfo { HelpRequestType = HelpRequestType.Adventure, HelpParamValue = action.HelpParamValue });
            return new ResponseAdvQuest { Result = ResultType.OK, AdvQuest = quest };
        }

        /// <summary>The users by completed adventures, most first.</summary>
        static ResponseBase FetchRank(Call call)
        {
            var scores = call.Server.Users.AdvScores;
            var ranked = call.Server.Users.All.Where(u => scores.ContainsKey(u.UserId)).OrderByDescending(u => scores[u.UserId]).ToList();
            var response = new ResponseAdvRank
            {
                Result = ResultType.OK,
                RankList = ranked.Select((u, i) => new AdvRankInfo(scores[u.UserId], i + 1, new UserPartInfo(u, false))).ToList(),
            };
            int mine = ranked.FindIndex(u => u.UserId == call.User.UserId);
            response.MyRank = mine + 1;
            response.MyScore = mine < 0 ? 0 : scores[call.User.UserId];
            return response;
        }

        /// <summary>The next quest, whose airship comes after AdvWaitTime; it tells how the last one ended.</summary>
        static AdvInfo Next(UserSchema user, bool completed)
        {
            var last = user.AdvQuest;
            var next = NewQuest(user, last.AdvId + 1, Timer.GetTimestamp() + SettingData.GetSettingValueAsInteger("AdvWaitTime", 60));
            if (completed)
            {
                next.RewardQPComplete = last.RewardMelvatorPoint;
                next.RewardSpecialComplete = last.RewardSpecial;
            }
            return next;
        }

        static AdvInfo NewQuest(UserSchema user, int advId, long startAt)
        {
            int level = user.Info.Level;
            var data = ConstData.Instance.AdvQuest.Values.Where(d => d.Level <= level).OrderByDescending(d => d.Level).First();
            var maxCounts = new Dictionary<ItemType, int>
            {
                { ItemType.Vegetable, data.VegetableMaxCount }, { ItemType.Food, data.FoodMaxCount },
                { ItemType.Fruit, data.FruitMaxCount }, { ItemType.LivestockProduct, data.LivestockProductMaxCount },
            };
            var items = ConstData.Instance.Item.Values.Where(i => i.IsEnable == 1 && i.UnlockLevel <= level && maxCounts.ContainsKey(i.Type) && maxCounts[i.Type] > 0).ToList();
            int orderCount = Draw(data.Cntprobability) + 1;
            var orders = Enumerable.Range(0, orderCount).Select(_ =>
            {
                var item = items[random.Next(items.Count)];
                int count = random.Next(1, maxCounts[item.Type] + 1);
                return new AdvQuestPartInfo { DataId = item.Id, Count = count, RewardExp = item.ProductionExp * count, RewardGameMoney = item.GameMoneyDefault * count };
            }).ToList();

            var points = ConstData.Instance.Currency.Values.Where(c => c.Type == CurrencyType.MelvatorPoint).OrderBy(c => c.Id).ToList();
            var rewards = ConstData.Instance.AdvReward.Values.Where(r => r.MaxLevel >= level).ToList();
            var special = rewards[Draw(rewards.Select(r => r.Weight).ToList())];
            return new AdvInfo
            {
                AdvId = advId,
                Orders = orders,
                StartedAt = startAt,
                EndAt = startAt + SettingData.GetSettingValueAsInteger("AdvQuestTime", 3600),
                RewardExp = orders.Sum(o => o.RewardExp),
                RewardGameMoney = random.Next(data.MinReward, data.MaxReward + 1),
                RewardMelvatorPointId = points[Draw(data.MelvatorPointWeight.Take(points.Count).ToList())].Id,
                RewardMelvatorPoint = orderCount,
                RewardSpecial = new CountData { DataId = special.DataId, Count = 1 },
            };
        }

        /// <summary>An index drawn by the weights.</summary>
        static int Draw(List<int> weights)
        {
            int roll = random.Next(weights.Sum());
            for (int i = 0; i < weights.Count; i++)
            {
                roll -= weights[i];
                if (roll < 0)
                    return i;
            }
            return weights.Count - 1;
        }
    }
}
