/*
 * Cuts down a withered fruit tree. Checks run in order: the model must be owned and match DataId,
 * it must be at its max fruit level, and then the tool must be available. The tree is removed only
 * after the tool is spent, and any experience is granted last.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.FruitTree
{
    /// <summary>
    /// 시든 나무를 도구(StrParams[0]) 하나로 베어 없앤다. 벤 보상으로 경험치 IntParams[0] 을 받는다.
    /// </summary>
    [ActionInfo(RequestType.FruitTree_Destroy, typeof(ResponseBase))]
    public class FruitTreeDestroyAction : ActionBase
    {
        public FruitTreeDestroyAction(BaseSessionContext context, string objectId, string dataId)
            : base(context)
        {
            ObjectId = objectId;
            DataId = dataId;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = Context.User;
            FacilityModel model;
            if (string.IsNullOrEmpty(ObjectId) || !user.Facility.TryGetValue(ObjectId, out model) || model.DataId != DataId)
            {
                return ResultType.NotExistsModel;
            }
            // This indexer is reached only after the model's DataId has matched DataId.
            FacilityData data = ConstData.Instance.Facility[DataId];
            if (model.Level < model.GetFruitTreeMaxLevel())
            {
                return ResultType.Invalid;
            }
            // With no StrParams the tree is removed without spending any item. Because the tool
            // check comes before removal, a missing tool leaves the tree in place.
            if (data.StrParams != null && data.StrParams.Count > 0)
            {
                if (!user.CheckSpendItem(data.StrParams[0], 1))
                {
                    return ResultType.NotEnoughItem;
                }
                user.SpendItem(data.StrParams[0], 1);
                user.EventSpendItem(GameObject, data.StrParams[0], 1);
            }

            user.Facility.Remove(ObjectId);

            ResponseBase response = new ResponseBase();
            // Without IntParams no experience is given and EarnedLevel is left unset.
            if (data.IntParams != null && data.IntParams.Count > 0)
            {
                response.EarnedLevel = user.EarnExp(data.IntParams[0], Context, response);
            }
            response.Result = ResultType.OK;
            return response;
        }
    }
}
