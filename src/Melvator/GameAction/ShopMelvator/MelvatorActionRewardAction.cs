/*
 * Pays out a finished melvator action and closes it. Execute rejects entries in Default state,
 * rolls a reward through GetItemNormal when the level data is Adv type and no reward is stored,
 * then pays every stored reward by ObjectType, logging each, and clears the list. It then spends
 * the level's SpendEnergy, adds the level's exp plus any rolled bonus unless no next level exists,
 * calls EndAction and counts the action. The response carries the energy figure, the exp granted
 * and the last reward paid.
 */
namespace Melvator.GameAction.ShopMelvator
{
    using System.Collections.Generic;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Helper;
    using Melvator.Log;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;
    using CashHelper = Melvator.Util.CashHelper;
    using CodeStage.AntiCheat.ObscuredTypes;
    using System.Text;

    [ActionInfo(RequestType.Melvator_ActionReward, typeof(ResponseMelvatorReward))]
    public class MelvatorActionRewardAction : ActionBase
    {
        public MelvatorActionRewardAction(BaseSessionContext context, string objectId) : base(context)
        {
            this.ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseMelvatorReward result = new ResponseMelvatorReward();

            UserSchema user = this.Context.User;
            if (!user.Qltons.ContainsKey(this.ObjectId))
            {
                return ResultType.NotExistsModel;
            }

            MelvatorModel melvator = user.Qltons[this.ObjectId];
            // Only a melvator outside MelvatorState.Default can be rewarded.
            if (melvator.State == MelvatorState.Default)
            {
                return ResultType.Invalid;
            }

            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (data == null)
            {
                return ResultType.NotExistsData;
            }

            int bonusMelvatorExp = 0;

            // 通常
            if (data.Type == SkillType.Adv)
            {
                // A reward already stored is paid as it is and no roll happens, so
                // bonusMelvatorExp stays 0.
                if (melvator.Reward == null || melvator.Reward.Count <= 0)
                {
                    this.GetItemNormal(user, data, melvator, out bonusMelvatorExp);
                }
            }

            // Builds the log text, e.g. rewards A×2 and B×5 give "adv Ax2 Bx5".
            StringBuilder sb = new StringBuilder("adv");
            if (melvator.Reward != null && melvator.Reward.Count > 0)
            {
                for (int i = 0; i < melvator.Reward.Count; i++)
                {
                    DataInfo reward = melvator.Reward[i];
                    // Overwritten on each pass, so the response only holds the last reward in the
                    // list.
                    result.Reward = new DataInfo
                    {
                        ObjectType = reward.ObjectType,
                        DataId = reward.DataId,
                        Count = reward.Count,
                    };

                    // ObjectTypes without a case pay nothing but still appear in the log text.
                    switch (reward.ObjectType)
                    {
                        case ObjectType.Cash:
                            CashHelper.GetHelper().EarnCash(this.Context, reward.Count, CashHelper.FreeCashEarnType.MELVATOR_ACTION_REWARD);
                            break;
                        case ObjectType.Currency:
                            user.EarnCurrency(reward.DataId, reward.Count, string.Format("melvator_action_reward_{0}", melvator.State));
                            break;
                        case ObjectType.Exp:
                            // EarnExp can write into result; with several Exp rewards only the
                            // last returned level is kept.
                            result.EarnedLevel = user.EarnExp(reward.Count, this.Context, result);
                            break;
                        case ObjectType.Item:
                            // Count is read before EarnItem so the item log can record before,
                            // delta and after.
                            int beforeCount = user.GetItemCount(reward.DataId);
                            user.EarnItem(reward.DataId, reward.Count, true);
                            string memo = string.Format("MelvatorActionReward {0} {1} {2}", data.Type, this.ObjectId, reward.DataId);
                            Logger.Instance.WriteRdbChangeItemLog(this.Context, reward.DataId, beforeCount, reward.Count, user.GetItemCount(reward.DataId), memo);

                            // 素材ログ書く
                            ItemData itemData;
                            if (ConstData.Instance.Item.TryGetValue(reward.DataId, out itemData))
                            {
                                // These three material item types also get a separate material log
                                // with the same figures.
                                if (itemData.Type == ItemType.StorageExpansionMaterial || itemData.Type == ItemType.LandExpansionMaterial || itemData.Type == ItemType.Logging)
                                {
                                    memo = string.Format("MelvatorActionReward {0} {1} {2}", data.Type, this.ObjectId, reward.DataId);
                                    Logger.Instance.WriteRdbChangeMaterialLog(this.Context, reward.DataId, beforeCount, reward.Count, user.GetItemCount(reward.DataId), memo);
                                }
                            }

                            break;
                    }

                    sb.AppendFormat(" {0}x{1}", reward.DataId, reward.Count);
                }

                // Clearing after payment keeps the same rewards from being paid again on a later
                // call.
                melvator.Reward.Clear();
            }

            ObscuredInt prevEnergy = melvator.Energy;
            // The response reports the configured SpendEnergy, not the drop between prevEnergy and
            // the new Energy.
            melvator.SpendEnergy(data.SpendEnergy);

            result.Energy = data.SpendEnergy;
            Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, sb.ToString(), "energy", prevEnergy, melvator.Energy);

            // No row for the next level means the melvator is at its top level and earns no exp.
            QltonsData nextData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level + 1);
            var isMax = (nextData == null);
            ObscuredInt prevExp = melvator.Exp;
            string exMemo = string.Format("reward_{0}", melvator.State);
            // E.g. EarnExp 10 with a rolled bonus of 3 gives 13; at top level it is 0 and the exp
            // log is skipped.
            int expPoint = isMax ? 0 : data.EarnExp + bonusMelvatorExp;
            if (expPoint > 0)
            {
                melvator.EarnExp(expPoint, data.Exp);

                Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, exMemo, "exp", prevExp, melvator.Exp);
            }

            result.Exp = expPoint;
            // EndAction runs only after the energy and exp changes; ActionCount then grows by one
            // per call.
            melvator.EndAction();
            melvator.ActionCount++;

            result.Result = ResultType.OK;
            return result;
        }

        /// <summary>
        /// Rolls one reward row for the melvator's DataId by weight and appends it to
        /// melvator.Reward, returning the row's Exp as the bonus.
        /// </summary>
        private void GetItemNormal(UserSchema user, QltonsData data, MelvatorModel melvator, out int bonusMelvatorExp)
        {
            WeightedSelector<string> selector = new WeightedSelector<string>(user);

            // Candidates are all MelvatorReward rows whose MelvatorId equals the level data's
            // DataId, weighted by their Weight.
            List<MelvatorRewardData> rewardDatas = ConstData.Instance.MelvatorReward.FindAll(x => x.MelvatorId == data.DataId);
            for (int i = 0; i < rewardDatas.Count; i++)
            {
                selector.Add(rewardDatas[i].Id, rewardDatas[i].Weight);
            }

            string rewardId = selector.Select();

            MelvatorRewardData rewardData = ConstData.Instance.MelvatorReward[rewardId];

            int rewardCount = rewardData.RewardCount;

            // 経験値とゲームマネーは消費エネルギーに応じた量にする
            if (rewardData.RewardType == ObjectType.Exp)
            {
                // Exp rewards scale with energy cost instead of RewardCount, e.g. SpendEnergy 4
                // gives 20.
                rewardCount = data.SpendEnergy * 5;
            }
            else if (rewardData.RewardId == "10100000")
            {
                // The same scaling applies to reward id "10100000", whatever its reward type.
                rewardCount = data.SpendEnergy * 5;
            }

            melvator.Reward.Add(new DataInfo
            {
                ObjectType = rewardData.RewardType,
                DataId = rewardData.RewardId,
                Count = rewardCount,
            });

            bonusMelvatorExp = rewardData.Exp;
        }
    }
}
