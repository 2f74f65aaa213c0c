/*
 * Throws away the board quest under Key with no reward. A new quest from BoardQuestHelper.Create
 * takes the slot at once, but it is stamped with the current time in DeletedAt. That stamp hides
 * it until RegenTime passes or BoardQuestBuyAction pays to show it.
 */
namespace Melvator.GameAction.BoardQuest
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Helper;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;
    using Melvator.Util;

    /// <summary>
    /// 掲示板クエストを捨てる。枠には新しいクエストが入り、RegenTime が過ぎるまで隠れる
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Discard, typeof(ResponseBase), ActionInfoOption.Default)]
    public class BoardQuestDiscardAction : ActionBase
    {
        public BoardQuestDiscardAction(BaseSessionContext context, string key) : base(context)
        {
            Key = key;
        }

        public string Key { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;
            BoardQuestModel quest;
            // A quest that is already waiting (DeletedAt above zero) cannot be discarded again,
            // and answers NotExistsModel.
            if (user.BoardQuest == null || Key == null || !user.BoardQuest.TryGetValue(Key, out quest) || quest == null || quest.DeletedAt > 0)
            {
                return ResultType.NotExistsModel;
            }

            BoardQuestModel next = BoardQuestHelper.Create(user, Key, (int)user.Info.Level, UserSchema.GetUseFactoryIdList(user));
            next.DeletedAt = Timer.GetTimestamp();
            user.BoardQuest[Key] = next;

            return ResultType.OK;
        }
    }
}
