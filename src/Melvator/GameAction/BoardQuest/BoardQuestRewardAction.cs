/*
 * Pays out the board quest reward that BoardQuestCompleteAction gathered in
 * BoardQuestAuxiliary.Reward. It pays game money first, then each MelvatorPoint entry, then
 * experience, and records an event for each. Finally it clears the reward.
 */
namespace Melvator.GameAction.BoardQuest
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;

    /// <summary>
    /// Aimit が運んできた掲示板クエストの報酬(ゲームマネー、衛土ポイント、経験値)を受け取る
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Reward, typeof(ResponseBase), ActionInfoOption.Default)]
    public class BoardQuestRewardAction : ActionBase
    {
        public BoardQuestRewardAction(BaseSessionContext context) : base(context) { }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;
            BoardQuestModel reward = user.BoardQuestAuxiliary.Reward;
            // With nothing pending the answer is NotExistsModel. Because the reward is cleared at
            // the end, a second call in a row also lands here.
            if (reward == null)
            {
                return ResultType.NotExistsModel;
            }

            var response = new ResponseBase();
            user.EarnCurrency("10100000", reward.RewardGameMoney, "boardquest_reward");
            user.EventEarnCurrency(GameObject, "10100000", reward.RewardGameMoney, true);
            if (reward.RewardMelvatorPoint != null)
            {
                foreach (var point in reward.RewardMelvatorPoint)
                {
                    user.EarnCurrency(point.Key, point.Value, "boardquest_reward");
                    user.EventEarnCurrency(GameObject, point.Key, point.Value, true);
                }
            }
            // EarnExp is handed the same response that is returned, and the level it returns is
            // passed on to EventEarnExp.
            int level = user.EarnExp(reward.RewardExp, Context, response);
            user.EventEarnExp(GameObject, reward.RewardExp, level);

            // Cleared only after every payout, so the next completion starts a new reward object
            // instead of adding to this one.
            user.BoardQuestAuxiliary.Reward = null;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
