using UnityEngine;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 친구 목록의 한 줄: 친구 두 명(Left, Right). 추천 탭의 마지막 줄은 더 보기 버튼, SNS 에 로그인하지 않았으면
    /// 첫 줄 왼쪽은 SNS 연결 칸이 된다.
    /// </summary>
    public class FriendsSlotPair : ScrollListItem
    {
        public FriendsSlot Left;
        public FriendsSlot Right;
        public GameObject BtnMore;
        public GameObject LeftFacebook;
    }
}
