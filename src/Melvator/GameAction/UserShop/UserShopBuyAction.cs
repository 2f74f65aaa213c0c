/*
 * Carries a request to buy a slot from another user's shop. The request holds the friend's user
 * id, the slot index, the client's view of that slot and a lacking game money amount. Execute
 * changes nothing locally and returns ResultType.RunOnServer under the RunOnServer attribute with
 * the EmptyClient type.
 */
using System;

using UnityEngine;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.UserShop
{
    [ActionInfoAttribute(
        type: RequestType.UserShop_Buy,
        responseType: typeof(ResponseUserShopList)
        )]
    public class UserShopBuyAction : ActionBase
    {
        /// <summary>
        /// 구입할 아바타(유저)의 유저 ID
        /// </summary>
        public string FriendUserId { get; set; }

        /// <summary>
        /// 구입할 유저샵 슬롯의 인덱스(0 base number)
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 클라이언트가 알고 있는 선택한 슬롯 정보
        ///  - 변경됐다면 동기화
        /// </summary>
        public UserShopModel SelectedSlot { get; set; }

        /// <summary>
        /// Defaults to 0 through the constructor's optional parameter when the caller does not
        /// supply it.
        /// </summary>
        public int LackGameMoney { get; set; }

        /// <summary>
        /// SelectedSlot is the client's copy of the slot, kept so a changed slot can be detected
        /// and synchronized.
        /// </summary>
        public UserShopBuyAction(BaseSessionContext context, string friendUserId, int index, UserShopModel selectedSlot, int lackGameMoney = 0) : base(context)
        {
            FriendUserId = friendUserId;
            Index = index;
            SelectedSlot = selectedSlot;
            LackGameMoney = lackGameMoney;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
