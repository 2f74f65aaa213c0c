/*
 * Delivers a board quest's ordered items and pays cash for any shortfall when UseCash allows it.
 * Execute checks and prices everything before changing anything, then spends cash, then items. It
 * merges the quest's reward into BoardQuestAuxiliary.Reward, which BoardQuestRewardAction later
 * pays out, and puts a fresh quest in the slot. Along the way it feeds a matching cooperative
 * event and the clear counters.
 */
namespace Melvator.GameAction.BoardQuest
{
    using System;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Helper;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 掲示板クエストを納品する。足りない分は UseCash のときアイテムごとの InstantCash でキャッシュ払いする
    /// (BoardQuestCashUI の表示と同じ計算)。報酬は Aimit が運んできてから BoardQuestRewardAction で受け取る。
    /// 枠にはすぐ新しいクエストが入る
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Complete, typeof(ResponseBase), ActionInfoOption.Default)]
    public class BoardQuestCompleteAction : ActionBase
    {
        public BoardQuestCompleteAction(BaseSessionContext context, string key, bool useCash) : base(context)
        {
            Key = key;
            UseCash = useCash;
        }

        public string Key { get; set; }
        public bool UseCash { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;
            BoardQuestModel quest;
            // A quest that is hidden (DeletedAt above zero) or has no Orders cannot be delivered,
            // and answers NotExistsModel.
            if (user.BoardQuest == null || Key == null || !user.BoardQuest.TryGetValue(Key, out quest) || quest == null || quest.Orders == null || quest.DeletedAt > 0)
            {
                return ResultType.NotExistsModel;
            }

            int cash = 0;
            // The first pass only prices. Any shortfall without UseCash stops with NotEnoughItem
            // before cash or items are spent. Example: Count 5, 3 held and InstantCash 4 give a
            // lack of 2, which costs 8 cash.
            foreach (var order in quest.Orders)
            {
                int lack = order.Count - user.GetItemCount(order.DataId);
                if (lack > 0)
                {
                    if (!UseCash)
                    {
                        return ResultType.NotEnoughItem;
                    }
                    cash += ConstData.Instance.Item[order.DataId].InstantCash * lack;
                }
            }
            if (cash > 0)
            {
                // Cash is spent before items, so a NotEnoughCash answer leaves the inventory
                // untouched.
                if (!CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.BOARDQUEST_INST_COMP, Key))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(GameObject, "10200000", cash);
            }

            foreach (var order in quest.Orders)
            {
                // Spends only what is held, because the rest was paid in cash. EventSpendItem is
                // recorded only when SpendItem returns true.
                int spend = Math.Min(order.Count, user.GetItemCount(order.DataId));
                if (spend > 0 && user.SpendItem(order.DataId, spend))
                {
                    user.EventSpendItem(GameObject, order.DataId, spend);
                }
            }

            // 受け取っていない報酬があれば、それに足す
            BoardQuestModel reward = user.BoardQuestAuxiliary.Reward;
            if (reward == null)
            {
                // The quest object itself becomes the pending reward. Its slot gets a new quest
                // below, so from then on only the reward refers to it, and later completions add
                // into it.
                user.BoardQuestAuxiliary.Reward = quest;
            }
            else
            {
                reward.RewardGameMoney += quest.RewardGameMoney;
                reward.RewardExp += quest.RewardExp;
                if (quest.RewardMelvatorPoint != null)
                {
                    if (reward.RewardMelvatorPoint == null)
                    {
                        reward.RewardMelvatorPoint = new System.Collections.Generic.Dictionary<string, int>();
                    }
                    // TryGetValue leaves before at 0 for a key not yet held. Example: {a:3} plus
                    // {a:2, b:1} gives {a:5, b:1}.
                    foreach (var point in quest.RewardMelvatorPoint)
                    {
                        int before;
                        reward.RewardMelvatorPoint.TryGetValue(point.Key, out before);
                        reward.RewardMelvatorPoint[point.Key] = before + point.Value;
                    }
                }
            }

            // 協力イベントの本番中は、クエストのゲームマネーが協力ポイントになる (BoardQuestSlot の LabelEP)
            var cowork = new EventInfo();
            int latest = 0;
            // GetLatestCoworkState fills cowork and latest through ref. Only a non-null result
            // whose State is Main and whose Number matches the user's CurrentCowork counts this
            // delivery.
            if (user.CurrentCowork != null && Event.GetLatestCoworkState(Context, Timer.GetTimestamp(), ref cowork, ref latest) != null
                && cowork.State == EventState.Main && cowork.Number == user.CurrentCowork.EventNumber)
            {
                user.CurrentCowork.EP += quest.RewardGameMoney;
                user.CurrentCowork.SubmitCount++;
            }

            user.BoardQuestClearCount++;
            user.Info.LastBoardQuestAt = Timer.GetTimestamp();
            user.CheckMission(MissionType.BoardQuestComplete, null);

            // This action sets no DeletedAt on the replacement, unlike BoardQuestDiscardAction.
            user.BoardQuest[Key] = BoardQuestHelper.Create(user, Key, (int)user.Info.Level, UserSchema.GetUseFactoryIdList(user));

            return ResultType.OK;
        }
    }
}
