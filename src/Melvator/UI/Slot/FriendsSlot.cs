/*
 * Fills one friend-list row from a UserPartInfo and turns its single button into either a visit
 * button or a follow toggle, depending on the owning FriendsUI's UnfollowMode. Init sets the
 * labels, the new-follower mark, the help flag and a gray tint, then ends with UpdateFollow, which
 * rebuilds the button from the current follow sets. The pressed flag blocks repeated taps. Visit
 * leaves it set. ToggleFollow clears it only when the follow or unfollow coroutine calls Callback,
 * which also reruns UpdateFollow to show the new state.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.Util;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Helper;
using Melvator.Action;
using Melvator.UI.small;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UnityUtils;

namespace Melvator.UI.Slot
{
    public class FriendsSlot : MonoBehaviour {
        public UISprite profile;
        public UISprite profileBg;
        public UISprite bg;

        public GameObject NewIcon;
        public GameObject following;
        public GameObject help;
        public GameObject bothFollowing;

        public UILabel labelLevel;
        public UILabel labelName;
        public UILabel labelText;
        public UILabel labelTime;
        public UILabel labelBtn;

        public UIButton btn;

        FriendsUI friendsUI;
        private string friendUid;
        /// <summary>
        /// Set on the first Visit or ToggleFollow tap and cleared by Init or Callback; while it is
        /// true, further taps are ignored.
        /// </summary>
        private bool pressed;

        /// <summary>
        /// Whether this friend has a pending help request; Init reads it, and UpdateFollow shows it
        /// only outside unfollow mode.
        /// </summary>
        private bool isNeedHelp;

        private static readonly Color Gray = new Color(0.933f, 0.913f, 0.860f);

        public virtual void Init(FriendsUI friendsUI, UserPartInfo info, FriendsUITab currenttab) {
            this.friendsUI = friendsUI;
            this.friendUid = info.UserId;
            this.pressed = false;
            this.isNeedHelp = false;

            // Farm NPC ids get no last-login label; for a non-empty id, the last-login check below
            // sets this label's visibility again.
            if (ConstData.Instance.FarmNpc.ContainsKey(info.UserId)) {
                labelTime.gameObject.SetActive(false);
            }
            else {
                labelTime.gameObject.SetActive(true);
            }

            if (NewIcon != null) {
                NewIcon.SetActive(false);
                // The new mark appears only on the Follower tab, and only for entries in the
                // shared new-follower list.
                if (FriendsUITab.Follower == currenttab && FriendsUI.NewUserFollowerList != null && FriendsUI.NewUserFollowerList.Contains(info)) {
                    NewIcon.SetActive(true);
                }
            }

            if (!string.IsNullOrEmpty(info.UserId)) {
                Profile.SetProfile(this, profile.gameObject, info.ProfileUrl, info.UserId, info.IsProvideUserInfo);

                this.labelName.text = info.Name;
                this.labelText.text = info.Comment;
                this.labelLevel.text = info.Level.ToString();

                int maxHideSec = SettingData.GetSettingValueAsInteger("MinSecToHideFriendLastLoginTime", 604800);
                var now = Timer.GetTimestamp();
                // Seconds since the last login. With a limit of 604800 and a login 3600 seconds
                // ago, diff is 3600, so the label shows Timer.ToString(3600); at 700000 the label
                // is hidden.
                int diff = (int)(now - info.LastLoginTime);
                this.labelTime.gameObject.SetActive(diff <= maxHideSec);
                if (diff <= maxHideSec)
                {
                    this.labelTime.text = Timer.ToString(diff);
                }

                var _needhelp = User.Instance.FriendNeedHelpRequest;
                // A missing dictionary or id leaves isNeedHelp false.
                if (_needhelp != null && _needhelp.ContainsKey(info.UserId))
                {
                    this.isNeedHelp = _needhelp[info.UserId];
                }

                if (HappySecondsHelper.HasVisited(User.Instance.HappySeconds, this.friendUid)) {
                    this.bg.color = Gray;
                    this.profileBg.color = Gray;
                }
                else {
                    this.bg.color = Color.white;
                    this.profileBg.color = Color.white;
                }
            }
            else {
                // An empty id fills every label with the localized Unknown text and level 0, and
                // leaves the tint unchanged.
                this.labelName.text = L.Get("Unknown");
                this.labelText.text = L.Get("Unknown");
                this.labelTime.text = L.Get("Unknown");
                this.labelLevel.text = "0";
            }

            // Runs last so that it sees isNeedHelp and the current follow sets.
            this.UpdateFollow();
        }

        public void Visit() {
            // Tapping the friend whose farm is already open does nothing; otherwise the guard
            // stays set while the visit starts and the list closes.
            if (User.Instance.VisitingUserId == this.friendUid) {
                return;
            }
            if (this.pressed) {
                return;
            }
            this.pressed = true;
            FriendVisitHelper.Visit(this.friendUid);
            UIManager.Instance.Close(this.friendsUI);
        }

        public void ToggleFollow() {
            if (this.pressed) {
                return;
            }

            // Set before the coroutine starts so a second tap cannot send a second request.
            this.pressed = true;

            bool isFollow = User.Instance.Follows.Contains(this.friendUid) && !string.IsNullOrEmpty(this.friendUid);

            if (isFollow) {
                StartCoroutine(this.friendsUI.Unfollow(this.friendUid, new EventDelegate(this.Callback)));
            }
            else {
                StartCoroutine(this.friendsUI.Follow(this.friendUid, new EventDelegate(this.Callback)));
            }
        }

        public void Callback() {
            this.pressed = false;

            this.UpdateFollow();
        }

        private void UpdateFollow() {

            bool isFollow = User.Instance.Follows != null && User.Instance.Follows.Contains(this.friendUid);

            if (this.following != null) {
                this.following.SetActive(isFollow);
            }

            if (this.bothFollowing != null) {
                this.bothFollowing.SetActive(false);
            }

            if (this.help != null) {
                this.help.SetActive(false);
            }

            // Each UpdateFollow call adds one handler, so the old ones are cleared first;
            // otherwise every refresh would stack another Visit or ToggleFollow.
            if (this.btn != null) {
                this.btn.onClick.Clear();
            }

            // Unfollow mode makes the button a follow toggle, hidden for farm NPCs, and marks
            // mutual follows; otherwise it is a Visit button, disabled for the farm being visited.
            if (friendsUI.UnfollowMode) {
                bool isFollower = User.Instance.Followers != null && User.Instance.Followers.Contains(this.friendUid);

                if (this.bothFollowing != null) {
                    this.bothFollowing.SetActive(isFollow && isFollower);
                }

                bool isFarmNpc = ConstData.Instance.FarmNpc.ContainsKey(friendUid);
                if (this.btn != null) {
                    this.btn.gameObject.SetActive(!isFarmNpc);
                    this.btn.onClick.Add(new EventDelegate(this.ToggleFollow));
                }

                if (this.labelBtn != null) {
                    this.labelBtn.gameObject.SetActive(!isFarmNpc);
                    this.labelBtn.text = isFollow ? L.Get("Btn.Unfollow") : L.Get("Btn.Follow");
                }
            }
            else {
                if (this.help != null) {
                    this.help.SetActive(this.isNeedHelp);
                }

                bool onVisiting = User.Instance.VisitingUserId == this.friendUid;

                if (this.btn != null) {
                    this.btn.isEnabled = !onVisiting;
                    this.btn.onClick.Add(new EventDelegate(this.Visit));

                    // Shown again here, since the unfollow branch hides the button for farm NPCs.
                    if (ConstData.Instance.FarmNpc.ContainsKey(this.friendUid))
                    {
                        this.btn.gameObject.SetActive(true);
                    }
                }

                if (this.labelBtn != null) {
                    // Shown again here, since the unfollow branch hides the label for farm NPCs.
                    if (ConstData.Instance.FarmNpc.ContainsKey(this.friendUid))
                    {
                        this.labelBtn.gameObject.SetActive(true);
                    }
                    this.labelBtn.effectColor = onVisiting ? ConstButtonColor.labelOutlineDisabledYellow : ConstButtonColor.labelOutlineEnabledYellow;
                    this.labelBtn.text = L.Get("Btn.Visit");
                }
            }
        }
    }
}
