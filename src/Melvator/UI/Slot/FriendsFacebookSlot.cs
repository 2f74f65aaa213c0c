/*
 * Shows one SNS friend with an invite button, which is disabled once the friend's userid is in the
 * player's invited-user map. Invite ignores repeat taps through the pressed flag, shows the
 * indicator and sends the invite action. On success it stores the server's invited map and asks
 * FriendsUI to redraw the invite list.
 */
using System.Collections;
using UnityEngine;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Friend;
using Melvator.Response;
using Melvator.Social;
using Melvator.UI.Large;
using Melvator.UnityUtils;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// SNS 친구 한 명. 아직 초대하지 않았으면 초대 버튼으로 게임에 초대한다.
    /// </summary>
    public class FriendsFacebookSlot : ScrollListItem
    {
        public UILabel LabelName;
        public GameObject Invited;
        public UIButton BtnInvite;

        private FriendsUI friendsUI;
        private SocialFriends.Friend friend;
        private bool pressed;

        public void Init(FriendsUI friendsUI, SocialFriends.Friend friend)
        {
            this.friendsUI = friendsUI;
            this.friend = friend;
            // Reset here so that a refilled row can be tapped again.
            this.pressed = false;

            LabelName.text = friend.nickname;
            bool isInvited = IsInvited();
            Invited.SetActive(isInvited);
            BtnInvite.isEnabled = !isInvited;
        }

        public void Invite()
        {
            if (pressed || friend == null || IsInvited())
            {
                return;
            }
            pressed = true;
            StartCoroutine(InviteCoroutine());
        }

        private bool IsInvited()
        {
            // A null map counts as nobody invited.
            return User.Instance.InvitedKakaoUser != null && User.Instance.InvitedKakaoUser.ContainsKey(friend.userid);
        }

        private IEnumerator InviteCoroutine()
        {
            UIManager.Instance.ShowIndicator();
            var helper = new ActionHelper<ResponseKakaoInvite>(new FriendKakaoInviteAction(User.Instance.Context, GameSettings.Locale, friend.userid, null) { GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                if (response.InvitedKakaoUser != null)
                {
                    // Only a non-null map from the server replaces the stored one.
                    User.Instance.InvitedKakaoUser = response.InvitedKakaoUser;
                }
                friendsUI.UpdateSocialInviteList();
                return true;
            }, response =>
            {
                UIManager.Instance.HideIndicator();
                // On failure pressed is cleared so the player can try again; on success it stays
                // set.
                pressed = false;
                return false;
            }, false);
        }
    }
}
