/*
 * Visit starts a visit to TargetUid through FriendVisitHelper and then closes the FriendsUI that
 * holds this row.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.UI.Large;
using Melvator.UnityUtils;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 도움이 필요한 친구 한 명. 누르면 그 친구의 농장으로 가서 도와준다.
    /// </summary>
    public class FriendsHelpSlot : ScrollListItem
    {
        public GameObject ProfileObject;
        public UILabel LabelLevel;
        public UILabel LabelName;
        public GameObject FollowingBanner;

        public string TargetUid { get; set; }

        public void Visit()
        {
            // Nothing happens when no uid is set or when that friend's farm is already being
            // visited.
            if (string.IsNullOrEmpty(TargetUid) || User.Instance.VisitingUserId == TargetUid)
            {
                return;
            }
            FriendVisitHelper.Visit(TargetUid);
            // This searches the row's parents; if there is no FriendsUI above, the visit still
            // starts.
            FriendsUI friendsUI = GetComponentInParent<FriendsUI>();
            if (friendsUI != null)
            {
                UIManager.Instance.Close(friendsUI);
            }
        }
    }
}
