/*
 * Pays out the lowest uncollected level of a normal or daily achievement. The type selects both
 * the master table (AchievementDaily or Achievement) and the user's progress getter. The model's
 * Collected list holds one flag per level, and its first false flag picks the level to reward. The
 * flag is set before any reward is granted. Each kind of reward is given only when its value is
 * positive or non-empty, and a collected daily that is not itself the daily-achievement type
 * advances that mission.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.User
{
    /// <summary>
    /// 업적의 아직 받지 않은 가장 낮은 단계의 보상(게임머니, 캐시, 경험치, 장식)을 받는다.
    /// </summary>
    [ActionInfo(RequestType.Achievement_Collect, typeof(ResponseBase), ActionInfoOption.Default)]
    public class AchievementCollectAction : ActionBase
    {
        public AchievementCollectAction(BaseSessionContext context, string achievementId, AchievementType achievementType) : base(context)
        {
            AchievementId = achievementId;
            AchievementType = achievementType;
        }

        public string AchievementId { get; set; }

        public AchievementType AchievementType { get; set; }

        public override ResponseBase Execute()
        {
            var user = Context.User;
            AchievementModel model;
            AchievementData data = null;
            // Daily data is stored in the base AchievementData variable, so both kinds share the
            // level logic below.
            if (AchievementType == AchievementType.Daily)
            {
                AchievementDailyData dailyData;
                if (ConstData.Instance.AchievementDaily.TryGetValue(AchievementId, out dailyData))
                    data = dailyData;
                model = user.GetAchievementDaily(AchievementId);
            }
            else
            {
                ConstData.Instance.Achievement.TryGetValue(AchievementId, out data);
                model = user.GetAchievement(AchievementId);
            }

            // Only the master data is checked here; an unknown id on either table answers Invalid.
            if (data == null || data.Levels == null)
            {
                return ResultType.Invalid;
            }

            // Example: Collected [true, true, false] picks index 2, so Levels[2]. All true gives
            // -1, and a first false beyond Levels.Count is out of range; both answer
            // AlreadyCompleted.
            int index = model.Collected.IndexOf(false);
            if (index < 0 || index >= data.Levels.Count)
            {
                return ResultType.AlreadyCompleted;
            }

            ResponseBase response = new ResponseBase();
            AchievementLevelData level = data.Levels[index];
            // Marked collected before granting, so a repeated request moves on to the next level.
            model.Collected[index] = true;
            // Each daily collected counts toward the daily achievement, which counts the others.
            if (AchievementType == AchievementType.Daily && data.Type != MissionType.DailyAchievement)
            {
                user.CheckMission(MissionType.DailyAchievement, string.Empty);
            }

            if (level.GameMoney > 0)
            {
                // The same currency id is passed to the grant and to its event; the memo is
                // "achievement".
                user.EarnCurrency("10100000", level.GameMoney, "achievement");
                user.EventEarnCurrency(GameObject, "10100000", level.GameMoney);
            }
            if (level.Cash > 0)
            {
                // Cash goes through CashHelper as free cash of the ACHIEVEMENT kind, not through
                // the user's currency method.
                CashHelper.GetHelper().EarnCash(Context, level.Cash, CashHelper.FreeCashEarnType.ACHIEVEMENT);
                user.EventEarnCurrency(GameObject, "10200000", level.Cash);
            }
            if (level.Exp > 0)
            {
                // EarnExp writes into the same response that is returned at the end; its return
                // value goes to the exp event.
                int acquireExp = user.EarnExp(level.Exp, Context, response, false);
                user.EventEarnExp(GameObject, level.Exp, acquireExp);
            }
            if (!string.IsNullOrEmpty(level.Deco))
            {
                // Grants exactly one of the named decoration.
                user.EarnDeco(level.Deco, 1);
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
