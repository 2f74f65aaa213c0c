/*
 * Lets the player write a post on the current farm's private board. BoardUI opens the popup and
 * calls SetInfo, handing over itself and the highest post id it holds. Each change to the input
 * strips line breaks and emoji and updates a length counter. OnWrite sends the text through
 * PrivateBoardWriteAction as a Normal post, or as a Secret post when the checkbox is on. On
 * success the popup makes the board reload and then closes itself.
 */
using Melvator.GameAction;
using Melvator.GameAction.Board;
using Melvator.UI.Large;
using Melvator.Farm;
using System.Collections;
using Melvator.Action;
using Melvator.Response;
using Melvator.Types;
using UnityEngine;

namespace Melvator.UI.small
{
    public class BoardWriteUI : UIBase
    {
        /// <summary>
        /// Posts longer than 50 characters are refused; the counter shows the current length
        /// against this limit, for example 12/50.
        /// </summary>
        private const int ChatMaxLength = 50;

        public UILabel LabelTitle; // 모험일지
        public UILabel LabelInputChat; // 채팅 입력 라벨
        public UIInput InputChat; // 채팅 입력창
        public UILabel LabelChatLength; // 채팅가능 글자수
        public UILabel LabelWarning; // 길드에서 자동말걸기의 경고문
        public UILabel LabelBtnWrite; // 작성하기 버튼라벨

        public GameObject CheckSecret; // 비밀글 체크

        private BoardUI ui;

        private long lastId;
        private bool isWriting = false; // true인 경우 작성하기 처리중이므로 재진입 방지

        private bool isSecret; // 비밀글 여부

        public delegate void Callback(string value);

        public void SetInfo(BoardUI ui, long lastId)
        {
            this.ui = ui;
            this.lastId = lastId;

            // The secret checkbox shows only when the feature option is on and the player is
            // visiting another farm, so posts on the player's own board are always Normal.
            CheckSecret.SetActive(SystemOption.OpenWriteAsSecretFeature && User.Instance.IsVisiting);
        }

        #region 기능(버튼)

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        public void OnChatChange()
        {
            // Cleaning happens on every change, and the counter shows the cleaned length. Example:
            // typing "hi" and a line break leaves "hi" and shows 2/50.
            InputChat.value = InputChat.value.Replace("\n", string.Empty);
            InputChat.value = StringHelper.RemoveEmoji(InputChat.value);

            LabelChatLength.text = string.Format("{0}/{1}", InputChat.value.Length, ChatMaxLength);
        }

        public void OnWrite ()
        {
            // Ignores empty text, text over the limit, or a write already in progress. isWriting
            // is cleared only when the request ends, so a double tap sends one post.
            if(isWriting || string.IsNullOrEmpty(InputChat.value) || InputChat.value.Length > ChatMaxLength)
            {
                return;
            }

            isWriting = true; // 작성처리중

            StartCoroutine(OnWriteAsync());            
        }

        private IEnumerator OnWriteAsync()
        {
            UIManager.Instance.ShowIndicator();

            // Trimmed only when sending, so the length check above also counted leading and
            // trailing spaces.
            var text = InputChat.value.Trim();

            string receiverUserId = User.Instance.CurrentFarmUser.UserId;

            PrivateBoardType type = isSecret ? PrivateBoardType.Secret : PrivateBoardType.Normal;

            ActionBase gameAction = new PrivateBoardWriteAction(User.Instance.Context, receiverUserId, text, lastId, type);
            gameAction.GameObject = this.gameObject;
            var helper = new ActionHelper<ResponseBoardList>(gameAction);
            yield return helper.StartCoroutine(
                (response) =>
                {
                    UIManager.Instance.HideIndicator();

                    // ui must have been set through SetInfo. The board is reloaded before the
                    // popup closes.
                    ui.OnBoardRefresh();
                    OnClose();

                    return true;
                },
                    (response) =>
                {
                    UIManager.Instance.HideIndicator();
                    return false;
                }
            );

            // Reset after both success and failure, so the player can try again after an error.
            isWriting = false; // 작성처리 완료
        }
        #endregion

        /// <summary> 비밀글 체크</summary>
        public void OnCheckSecretChanged(GameObject obj)
        {
            // obj must carry a UIToggle; its checked state decides whether the next post is
            // Secret.
            isSecret = obj.GetComponent<UIToggle>().value;
        }
    }
}
