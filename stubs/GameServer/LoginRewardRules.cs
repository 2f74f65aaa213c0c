// Stand-in for the game server: the login rewards, given once a day. The monthly reward of the user's
// group goes to the next day of its list (the list starts again after MonthlyLoginResetDay days or
// when all is received); a new or returning user also gets the day's reward of its week, a week
// after which it is a normal user. A user whose last login is ReturnedAfterDays days or more ago is a
// returning user. The week's reward comes with the first login of a day (a stored user's FirstSync,
// which the farm shows at once) or, when none came so, with the monthly one when asked.
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class LoginRewardRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.LoginReward_Get] = Get;
        }

        public const int ReturnedAfterDays = 30;

        /// <summary>A stored user's first login of a day, before its last login is overwritten: a returning user starts its week, and the week's reward of the day is given.</summary>
        public static void AtLogin(Call call, UserSchema user, long now)
        {
            int days = Timer.GetDayCount(now) - Timer.GetDayCount(user.LastLoginTime);
            if (user.LastLoginTime <= 0 || days == 0)
                return;
            if (days >= ReturnedAfterDays)
            {
                user.LoginRewardType = LoginRewardType.ReturnedUser;
                user.LoginRewardDay = 0;
                user.HasLoginReward = false;
            }
            Refresh(user);
            Weekly(call, user, new ResponseBase());
        }

        static void Refresh(UserSchema user)
        {
            int today = Timer.GetDayCount(Timer.GetTimestamp());
            if (user.LastRefreshedDay != today)
            {
                user.LastRefreshedDay = today;
                user.HasLoginMonthlyReward = false;
                user.HasLoginReward = false;
            }
        }

        static ResponseBase Get(Call call)
        {
            var user = call.User;
            var response = new ResponseBase { Result = ResultType.OK };
            int today = Timer.GetDayCount(Timer.GetTimestamp());
            Refresh(user);

            if (!user.HasLoginMonthlyReward)
            {
                var month = ConstData.Instance.LoginMonthlyReward.FindAll(x => x.GroupNumber == user.LoginMonthlyRewardGroup);
                int resetDay = SettingData.GetSettingValueAsInteger("MonthlyLoginResetDay", 30);
                if (user.LoginMonthlyRewardCount == 0 || user.LoginMonthlyRewardCount >= month.Count || user.LoginMonthlyRewardStartDay + resetDay <= today)
                {
                    user.LoginMonthlyRewardStartDay = today;
                    user.LoginMonthlyRewardCount = 0;
                }
                user.LoginMonthlyRewardCount++;
                var reward = month.FirstOrDefault(x => x.Day == user.LoginMonthlyRewardCount);
                if (reward != null)
                    Earn(call, response, reward.RewardType, reward.RewardId, reward.RewardCount);
                user.HasLoginMonthlyReward = true;
            }

            Weekly(call, user, response);
            call.Context.FullSync = true;
            return response;
        }

        static void Weekly(Call call, UserSchema user, ResponseBase response)
        {
            if (!user.HasLoginReward && user.LoginRewardType != LoginRewardType.Normal)
            {
                if (user.LoginRewardDay >= 7)
                {
                    user.LoginRewardType = LoginRewardType.Normal;
                }
                else
                {
                    user.LoginRewardDay++;
                    var reward = ConstData.Instance.LoginReward.Find(x => x.LoginRewardType == user.LoginRewardType && x.Day == user.LoginRewardDay);
                    if (reward != null)
                        Earn(call, response, reward.RewardType, reward.RewardId, reward.RewardCount);
                    user.HasLoginReward = true;
                }
            }
        }

        /// <summary>The reward goes to the user; money and cash come in the response too, with the event that shows them on the HUD.</summary>
        static void Earn(Call call, ResponseBase response, ObjectType type, string id, int count)
        {
            if (type == ObjectType.Cash || type == ObjectType.Currency)
            {
                response.SetEarnCurrency(type == ObjectType.Cash ? "10200000" : id, count);
                response.SetEventEarnCurrency(type == ObjectType.Cash ? "10200000" : id, count);
            }
            switch (type)
            {
                case ObjectType.Item: call.User.EarnItem(id, count, true); break;
                case ObjectType.Cash: CashHelper.GetHelper().EarnCash(call.Context, count, CashHelper.FreeCashEarnType.LOGIN_REWARD); break;
                case ObjectType.Currency: call.User.EarnCurrency(id, count, "login_reward"); break;
                case ObjectType.Exp: call.User.EarnExp(count, call.Context, new ResponseBase()); break;
            }
        }
    }
}
