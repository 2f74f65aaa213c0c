/*
 * Client-side request for a single gacha draw; Type and GachaId are kept as given, and Execute
 * answers ResultType.RunOnServer with no local draw or spending.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Gacha
{
    /// <summary>
    /// 가챠 한 번 뽑기. 무엇이 나올지는 서버가 가중치로 정한다.
    /// </summary>
    [ActionInfo(RequestType.Gacha_Buy, typeof(ResponseGachaBuy))]
    public class GachaBuyAction : ActionBase
    {
        public GachaBuyAction(BaseSessionContext context, GachaBuyType type, string gachaId)
            : base(context)
        {
            Type = type;
            GachaId = gachaId;
        }

        /// <summary>
        /// Neither value is validated here, so an unknown GachaId is passed along unchanged.
        /// </summary>
        public GachaBuyType Type { get; set; }
        public string GachaId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
