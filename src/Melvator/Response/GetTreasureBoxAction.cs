/*
 * Defines ResponseTreasureBox, which adds the won reward to a response, and the action that opens
 * the treasure box. The action needs the treasure facility to exist and not be stored. Unless
 * cancelled, it loads the Treasure-subtype reward rows, charges cash equal to the facility level,
 * picks one row by weight, grants it by reward type and reports it. On both paths the facility is
 * then stored and moved off the grid, and the daily and total treasure counters increase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Data;
using Melvator.Log;
using Melvator.Util;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Helper;
using Melvator.IAP;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Context;

namespace Melvator.Response
{
    /// <summary>
    /// 보물 상자 얻기 응답 데이터
    /// </summary>
    public class ResponseTreasureBox : ResponseBase
    {
        public ResponseTreasureBox()
        {
        }

        /// <summary>
        /// 당첨 된 보상 정보
        /// </summary>
        public DataInfo     Reward { get; set; }
    }
}

namespace Melvator.GameAction.User
{
    /// <summary>
    /// 보물 상자(닷 꾸미기 아이템) 얻기 액션
    /// </summary>
    [ActionInfoAttribute(
        type: RequestType.GetTreasureBox,
        responseType: typeof(ResponseTreasureBox)
        )]
    public class GetTreasureBoxAction : ActionBase
    {
        /// <summary>
        /// When true, the box is stored without any reward or charge.
        /// </summary>
        public bool IsCancel { get; set; }

        public GetTreasureBoxAction(BaseSessionContext context, bool isCancel) : base(context)
        {
            IsCancel = isCancel;
        }

        public override ResponseBase Execute()
        {
            ResponseTreasureBox response = new ResponseTreasureBox();

            UserSchema user = Context.User;
            FacilityModel model;
            // A missing facility or one already stored ends the request before anything is
            // charged.
            if (!user.IsFacilityExist(Define.TreasureId, out model) || model.IsStored)
            {
                return ResultType.NotExistsModel;
            }

            // 보물 상자 얻기
            // 보물 상자 얻기를 취소하면 보상 없이 보관 처리만 함
            if (!IsCancel)
            {
                List<RandomBoxRewardData> list = ConstData.Instance.RandomBoxReward.FindAll(x => x.SubType == SubType.Treasure);
                // The reward rows are checked before any cash is spent, so an empty table costs
                // nothing.
                if (list == null || list.Count <= 0)
                {
                    return ResultType.NotExistsData;
                }

                // 레벨이 1 이상이면 레벨만큼 다이아를 소모함
                int level = model.Level;
                // The charge equals the facility level. For example, level 3 spends 3, and level 0
                // opens for free.
                if (level > 0)
                {
                    if (!CashHelper.GetHelper().SpendCash(Context, level, CashHelper.CashSpendType.TREASURE_BOX_GET))
                    {
                        return ResultType.NotEnoughCash;
                    }
                    else
                    {
                        user.EventSpendCurrency(GameObject, "10200000", level);
                    }

                }

                // Each row's list position is added as the key with its weight, so Select returns
                // an index directly into list.
                WeightedSelector<int> selector = new WeightedSelector<int>(user);

                for (int i = 0; i < list.Count; i++)
                {
                    selector.Add(i, list[i].Weight);
                }

                int index = selector.Select();
                RandomBoxRewardData reward = list[index];
                switch (reward.RewardType)
                {
                    case ObjectType.Facility:
                        user.EarnDeco(reward.RewardId, reward.RewardCount);
                        break;
                    case ObjectType.Item:
                        // The variable named itemId holds the item count before the grant and
                        // serves as the before-value in the log.
                        int itemId = user.GetItemCount(reward.RewardId);
                        user.EarnItem(reward.RewardId, reward.RewardCount, true);

                        // 창고 밖 아이템 획득 로그.
                        Logger.Instance.WriteRdbChangeItemLog(Context, reward.RewardId, itemId, reward.RewardCount, user.GetItemCount(reward.RewardId), "treasure_box");
                        break;
                    case ObjectType.Cash:
                        CashHelper.GetHelper().EarnCash(Context, reward.RewardCount, CashHelper.FreeCashEarnType.TREASURE_BOX_GET);
                        break;
                    case ObjectType.Currency:
                        user.EarnCurrency(reward.RewardId, reward.RewardCount, "treasure_box");
                        break;
                    case ObjectType.Exp:
                        // The experience reward also sets EarnedLevel on the response from
                        // EarnExp's return value.
                        response.EarnedLevel = user.EarnExp(reward.RewardCount, Context, response);
                        break;
                    // This reward type grants nothing here, but the row is still reported in
                    // Reward below.
                    case ObjectType.Various:
                        break;
                }

                // Reports the chosen row's type, id and count to the client.
                response.Reward = new DataInfo()
                {
                    ObjectType = reward.RewardType,
                    DataId = reward.RewardId,
                    Count = reward.RewardCount
                };
            }

            // Storing the facility and moving it to column and row -1 takes the box off the map,
            // which happens for cancelled requests too.
            model.IsStored = true;
            model.SetColRow(-1, -1, true);

            // Both counters increase on the cancel path as well, so cancelling counts as a try for
            // the day.
            user.TreasureBoxTryOnToday++;
            user.Status.TotalTreasureBox++;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
