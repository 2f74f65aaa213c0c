/*
 * One step of the friend-invite rewards: how many invites it takes and what it gives. Steps
 * already reached are checked, and the next step to reach is highlighted.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;

namespace Melvator.UI.Slot
{
    public class InviteRewardSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelCount;
        public UILabel LabelInviteCount;
        public GameObject Check;
        public GameObject NextMark;

        public void Init(string id, bool isNext)
        {
            InviteRewardData data;
            if (!ConstData.Instance.InviteReward.TryGetValue(id, out data))
            {
                gameObject.SetActive(false);
                return;
            }

            string iconId = data.RewardType == ObjectType.Cash ? "10200000" : data.RewardId;
            UIHelper.SetItemIcon(Icon, iconId);
            LabelCount.text = string.Format("x {0}", data.RewardCount);
            LabelInviteCount.text = data.InviteCount.ToString();

            int invited = User.Instance.InvitedKakaoUser != null ? User.Instance.InvitedKakaoUser.Count : 0;
            Check.SetActive(invited >= data.InviteCount);
            NextMark.SetActive(isNext);
        }
    }
}
