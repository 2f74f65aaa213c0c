using UnityEngine;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Context;
using Melvator.Data;
using Melvator.Util;



namespace Melvator.GameAction.UserShop
{
    [ActionInfoAttribute(
        type: RequestType.UserShop_ShortenTime,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopShortenTimeAction : ActionBase
    {
        /// <summary>
        /// 광고에서 조작이 이뤄져야 할 슬롯의 인덱스
        /// </summary>
        public int AdSlotIndex { get; set; }

        /// <summary>
        /// 클라이언트가 알고 있는 남은시간을 넘겨줌
        ///  - 서버와 차이가 있을 경우 패치 요청을 충분히 조절하도록 시작
        /// </summary>
        public int ClientRemains { get; set; }

        public UserShopShortenTimeAction(BaseSessionContext context, int adSlotIndex, int clientRemains) : base(context)
        {
            AdSlotIndex = adSlotIndex;
            ClientRemains = clientRemains;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
