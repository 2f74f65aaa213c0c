/*
 * Feeds an item to a melvator to raise its exp and energy. With an ItemId the given item and Count
 * are used; with an empty ItemId the head of melvator.Queue is fed and the queue is then refilled
 * through QltonsHelper.CreateItem. All checks (melvator, item data, level data, item stock) run
 * before any state changes, and exp is cut by a setting factor once energy reaches the level's
 * requirement. Each successful call records one MelvatorFeed mission step.
 */
namespace Melvator.GameAction.ShopMelvator
{
    using System.Collections;
    using System.Collections.Generic;
    using CodeStage.AntiCheat.ObscuredTypes;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Helper;
    using Melvator.Log;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Types;
    using ItemType = Melvator.Types.ItemType;

    [ActionInfo(RequestType.Melvator_FeedItem, typeof(ResponseBase))]
    public class MelvatorFeedItemAction : ActionBase
    {
        public MelvatorFeedItemAction(BaseSessionContext context, string objectId, string itemId, int count) : base(context)
        {
            this.ObjectId = objectId;
            this.ItemId = itemId;
            this.Count = count;
        }

        public string ObjectId { get; set; }

        public string ItemId { get; set; }

        public int Count { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase result = new ResponseBase();

            UserSchema user = this.Context.User;
            if (!user.Qltons.ContainsKey(this.ObjectId))
            {
                return ResultType.NotExistsModel;
            }

            var melvator = user.Qltons[this.ObjectId];

            string itemId = string.Empty;
            int count = 0;
            // An empty ItemId selects queue mode, in which the Count argument is ignored.
            bool isNextFeed = string.IsNullOrEmpty(ItemId);

            // 自動投餌時
            if (isNextFeed)
            {
                // Queue mode needs at least one entry; the head's DataId and Count are what gets
                // fed.
                if (melvator.Queue == null || melvator.Queue.Count <= 0)
                {
                    return ResultType.Invalid;
                }

                itemId = melvator.Queue[0].DataId;
                count = melvator.Queue[0].Count;
            }
            else
            {
                itemId = this.ItemId;
                count = this.Count;
            }

            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return ResultType.NotExistsData;
            }

            // Row for the melvator's current level; its Energy and Exp are passed as the limits to
            // EarnEnergy and EarnExp.
            QltonsData nextData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (nextData == null)
            {
                return ResultType.NotExistsData;
            }

            // The stock check precedes any change, so a short stock leaves exp, energy and queue
            // untouched.
            if (!user.CheckSpendItem(itemId, count))
            {
                return ResultType.NotEnoughItem;
            }

            // These before values feed both the per-stat logs and the deltas in the item log memo.
            ObscuredInt beforeExp = melvator.Exp;
            ObscuredInt beforeEnergy = melvator.Energy;

            string memo = string.Format("feed_{0}x{1}", itemId, count);
            if (itemData.MelvatorExp > 0)
            {
                // Exp scales with count, e.g. 30 per item fed twice gives 60; when energy is
                // already at or over the level's Energy it is multiplied by MelvatorEarnExpFactor
                // and truncated, so a factor of 0.5 turns 60 into 30.
                int exp = itemData.MelvatorExp * count;
                if ((int)melvator.Energy >= nextData.Energy)
                {
                    // 必要エネルギーを消費済みだった場合は、獲得できる経験値を制限する
                    exp = (int)(exp * SettingData.GetSettingValueAsFloat("MelvatorEarnExpFactor", 0.65f));
                }

                melvator.EarnExp(exp, nextData.Exp);
                ObscuredInt exAfterExp = melvator.Exp;

                Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, memo, "exp", beforeExp, exAfterExp);
            }

            if (itemData.MelvatorEnergy > 0)
            {
                // Energy gain is MelvatorEnergy times count, passed together with the level's
                // Energy.
                melvator.EarnEnergy(itemData.MelvatorEnergy * count, nextData.Energy);

                ObscuredInt exAfterEnergy = melvator.Energy;
                Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, memo, "energy", beforeEnergy, exAfterEnergy);
            }

            // Exp and energy are applied before the item is spent; the count is read here so the
            // log can show before and after.
            int beforeItemCount = user.GetItemCount(itemId);
            user.SpendItem(itemId, count);
            user.EventSpendItem(this.GameObject, itemId, count);

            // Memo deltas compare current exp and energy with the values captured before feeding.
            string resultMemo = string.Format("MelvatorFeedItem {0}x{1} exp:{2} energe:{3}", itemId, count,
                (int)(melvator.Exp) - (int)(beforeExp), (int)(melvator.Energy) - (int)(beforeEnergy));
            Logger.Instance.WriteRdbChangeItemLog(this.Context, itemId, beforeItemCount, -count, user.GetItemCount(itemId), resultMemo);

            // 自動投餌時のキューを積む
            if (isNextFeed)
            {
                // Rotates the queue: the fed head is dropped and an entry chosen from the last
                // remaining entry's item is appended, keeping the length unchanged.
                melvator.Queue.RemoveAt(0);

                string prevItemId = melvator.Queue[melvator.Queue.Count - 1].DataId;
                melvator.Queue.Add(QltonsHelper.CreateItem(user, prevItemId));
            }

            // Counts one MelvatorFeed step per call, however many items were fed.
            user.CheckMission(MissionType.MelvatorFeed, melvator.DataId, 1);

            result.Result = ResultType.OK;
            return result;
        }
    }
}
