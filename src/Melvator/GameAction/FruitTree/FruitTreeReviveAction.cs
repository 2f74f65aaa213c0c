/*
 * Turns a helped, withered tree back into a producing one: it lowers Level, clears the help record
 * and regrows the crop through FruitTreeGatherAction.Ripen.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.FruitTree
{
    /// <summary>
    /// 친구의 도움을 받은 시든 나무를 되살린다: 한 번 더 딸 수 있게 Level 을 하나 내리고 열매를 다시 키운다.
    /// </summary>
    [ActionInfo(RequestType.FruitTree_Revive, typeof(ResponseBase))]
    public class FruitTreeReviveAction : ActionBase
    {
        public FruitTreeReviveAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            FacilityModel model;
            if (string.IsNullOrEmpty(ObjectId) || !Context.User.Facility.TryGetValue(ObjectId, out model))
            {
                return ResultType.NotExistsModel;
            }
            int maxLevel = model.GetFruitTreeMaxLevel();
            // Both conditions are needed: a tree still bearing fruit, or a withered tree with no
            // help, is Invalid.
            if (model.Level < maxLevel || model.HelpReceived <= 0)
            {
                return ResultType.Invalid;
            }

            // A max of 3 gives Level 2, so the next gather raises it back to 3 and the tree
            // withers again. Clearing the help fields means another revive needs new help.
            model.Level = maxLevel - 1;
            model.HelpReceived = 0;
            model.HelperUid = null;
            FruitTreeGatherAction.Ripen(model, ConstData.Instance.Facility[model.DataId]);
            return ResultType.OK;
        }
    }
}
