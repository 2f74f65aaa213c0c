/*
 * Ends the wait of a hidden board quest slot for cash. Execute finds the quest under Key and
 * prices the time left until DeletedAt plus RegenTime. It spends that cash and then clears
 * DeletedAt so the quest shows again.
 */
namespace Melvator.GameAction.BoardQuest
{
    using System;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 待ち時間中の掲示板クエストを、残り時間のキャッシュ(Calculator.TimeToCashValue)を払ってすぐ出す
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Buy, typeof(ResponseBase), ActionInfoOption.Default)]
    public class BoardQuestBuyAction : ActionBase
    {
        public BoardQuestBuyAction(BaseSessionContext context, string key) : base(context)
        {
            Key = key;
        }

        public string Key { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;
            BoardQuestModel quest;
            // Only a waiting quest can be bought. A missing dictionary, key or model, or a
            // DeletedAt of zero or less, answers NotExistsModel.
            if (user.BoardQuest == null || Key == null || !user.BoardQuest.TryGetValue(Key, out quest) || quest == null || quest.DeletedAt <= 0)
            {
                return ResultType.NotExistsModel;
            }

            // Example: DeletedAt 1000, RegenTime 600 and now 1300 give 300. A wait that is already
            // over goes negative, and Math.Max turns it into 0, which is priced as is.
            int remains = (int)(quest.DeletedAt + quest.RegenTime - Timer.GetTimestamp());
            int cash = Calculator.TimeToCashValue(Math.Max(0, remains));
            if (cash > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.BOARDQUEST_REFRESH, Key))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(GameObject, "10200000", cash);
            }

            quest.DeletedAt = 0;
            return ResultType.OK;
        }
    }
}
