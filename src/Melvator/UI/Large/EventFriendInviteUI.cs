/*
 * Popup for the friend invite event. It shows a banner and how many friends the user has invited,
 * and opens an application page in the browser. The count is cached on User, where a negative
 * value means it has not been fetched. In that case Start hides the count and requests it from the
 * server, storing the answer so later opens show it at once.
 */
using UnityEngine;
using System.Collections;

using Melvator;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 친구 초대 이벤트 UI.
    /// </summary>
    public class EventFriendInviteUI : UIBase
    {
        public UILabel      LabelCount;
        public GameObject   Banner;
        public UILabel      LabelLoadingText;

        /// <summary>
        /// 뒤로가기 버튼.
        /// </summary>
        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        private void Start()
        {
            Profile.SetImageByMapping(this, this.Banner, "EventFriendInvite", null);

            // While the request runs, the count label is hidden and the loading text stays
            // visible.
            if (User.Instance.FriendCountByInvitedMe < 0)
            {
                this.LabelCount.gameObject.SetActive(false);
                this.StartCoroutine(this.GetCountCoroutine());
            }
            else
            {
                this.LabelCount.text = L.Format("Invite.InviteCount", User.Instance.FriendCountByInvitedMe);
                this.LabelLoadingText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 초대한 친구 수를 서버에서 받아온다.
        /// </summary>
        private IEnumerator GetCountCoroutine()
        {
            ActionHelper<ResponseEventFriendInviteCount> helper
                = new ActionHelper<ResponseEventFriendInviteCount>(
                    new FriendInviteGetCountAction(User.Instance.Context) { GameObject = this.gameObject }, false, false);

            // On success the count is cached on User and replaces the loading text. On failure the
            // loading text shows an error message and the cached count stays negative, so the next
            // open asks again.
            yield return helper.StartCoroutine(response => {
                User.Instance.FriendCountByInvitedMe = response.FriendCountByInvitedMe;
                this.LabelLoadingText.gameObject.SetActive(false);
                this.LabelCount.gameObject.SetActive(true);
                this.LabelCount.text = L.Format("Invite.InviteCount", User.Instance.FriendCountByInvitedMe);
                return true;
            }, response => {
                this.LabelLoadingText.text = L.Get("ErrorKakaoFriend", true);
                return false;
            }, false);
        }

        /// <summary>
        /// 응모 페이지를 연다.
        /// </summary>
        public void OnApply()
        {
            string applyUrl = SystemOption.FriendInviteApplyURL;
            string installedAt = PlayerPrefs.GetString("InstalledAt", string.Empty);
            // user_info joins OS type, deploy target, version string and the stored install time
            // with underscores. The install time part is empty when nothing was stored.
            string userInfo = string.Format("{0}_{1}_{2}_{3}", Version.OSType, Version.DeployTarget, Version.StringVersion(), installedAt);
            // The query is built from the configured apply URL, the user id and user_info.
            string url = string.Format("{0}?user_id={1}&user_info={2}", applyUrl, User.Instance.UserId, userInfo);

            UnityEngine.Application.OpenURL(url);
        }
    }
}
