/*
 * Pays the one-time completion reward of a gacha. It needs the gacha data, no earlier claim in
 * GachaCompleteReward, and a bought entry in GachaDecoBuyCount for every GachaItem of that gacha.
 * It then grants up to four point currencies and records the claim.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Gacha
{
    /// <summary>
    /// 가챠의 장식을 모두 모았을 때 한 번 받는 보상(멜베이터 포인트).
    /// </summary>
    [ActionInfo(RequestType.Gacha_GetCompleteReward, typeof(ResponseBase))]
    public class GachaGetCompleteRewardAction : ActionBase
    {
        /// <summary>
        /// These ids are matched by index with the points array in Execute: PointIds[i] is the
        /// currency that receives points[i].
        /// </summary>
        private static readonly string[] PointIds = { "10700000", "10700010", "10700020", "10700030" };

        public GachaGetCompleteRewardAction(BaseSessionContext context, string gachaId)
            : base(context)
        {
            GachaId = gachaId;
        }

        public string GachaId { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;
            GachaData data;
            if (string.IsNullOrEmpty(GachaId) || !ConstData.Instance.Gacha.TryGetValue(GachaId, out data))
            {
                return ResultType.NotExistsData;
            }
            if (user.GachaCompleteReward != null && user.GachaCompleteReward.Contains(GachaId))
            {
                return ResultType.AlreadyCompleted;
            }

            Dictionary<string, int> bought;
            if (user.GachaDecoBuyCount == null || !user.GachaDecoBuyCount.TryGetValue(GachaId, out bought))
            {
                return ResultType.NotEnoughItem;
            }
            List<GachaItemData> items = ConstData.Instance.GachaItem.FindAll(x => x.GachaId == GachaId);
            // Only the presence of each DataId key is checked, not its count, and a gacha with no
            // GachaItem rows passes this loop.
            foreach (GachaItemData item in items)
            {
                if (!bought.ContainsKey(item.DataId))
                {
                    return ResultType.NotEnoughItem;
                }
            }

            // Amounts of zero or below are skipped, so points {100, 0, 0, 0} pay 100 of
            // PointIds[0] only.
            int[] points = { data.MelvatorPoint, data.MelvatorPoint2, data.MelvatorPoint3, data.MelvatorPoint4 };
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] <= 0)
                {
                    continue;
                }
                user.EarnCurrency(PointIds[i], points[i], "gacha_complete");
                user.EventEarnCurrency(GameObject, PointIds[i], points[i], true);
            }
            if (user.GachaCompleteReward == null)
            {
                user.GachaCompleteReward = new HashSet<string>();
            }
            // Recording the id after paying makes a second call return AlreadyCompleted. The set
            // is created on first use for users who have none.
            user.GachaCompleteReward.Add(GachaId);

            return ResultType.OK;
        }
    }
}
