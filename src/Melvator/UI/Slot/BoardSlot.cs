/*
 * Draws one row of the private board list, filled by BoardUI.InitSlot through Init. Init picks the
 * row's look from the post type (notice, secret or normal) and from IsViewable, which hides a
 * secret post's author and text from other visitors. It also decides which notice and delete
 * buttons to show. Pull gestures on the top or last row call back into BoardUI.LoadData, for
 * either a full refetch or the next page of held posts. Delete and notice toggling send server
 * actions, and on success they call BoardUI.RemoveArticle with this row's index or
 * BoardUI.ChangeNotice with its post.
 */
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.Board;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Types;
using Melvator.Util;
using System.Collections;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class BoardSlot : ScrollListItem
    {
        public GameObject ProfileObject; // 프로필 오브젝트
        public UIButton ProfileBtn; // 프로필 버튼
        public GameObject friend; // 친구인경우 true
        public UILabel labelName; // 유저아이디
        public UILabel labelText; // 게시글 텍스트
        public UILabel labelTime; // 게시글 작성시간
        public UIButton btnDel; // 삭제 버튼
        public UILabel labelLoading; // 로딩 뷰
        public LoadingSpin spin;

        public GameObject SecretIcon;
        public GameObject DefaultLabelTextPosition;
        public GameObject SecretLabelTextPosition;

        public GameObject NoticeBg;

        public GameObject BtnNoticeRegister;
        public GameObject BtnNoticeRemove;

        /// <summary>
        /// The row index assigned by BoardUI, passed back to RemoveArticle after a successful
        /// delete.
        /// </summary>
        private int index;
        /// <summary>
        /// Set by InitSlot; true only for the last visible row while more posts are held.
        /// </summary>
        private bool isLast;
        private BoardInfo boardInfo;
        private UserPartInfo userInfo;
        private BoardUI ui;

        private UISprite bgSprite;

        private static readonly string NoticeTextLKey = "PrivateBoard.NoticeText";

        private readonly static Color DefaultNameColor = new Color(213f / 255, 124f / 255, 56f / 255); // d57c38
        private readonly static Color SecretNameColor = new Color(0f, 162f / 255, 1f); //00A2FF

        /// <summary>
        /// Drag total since the last press went down; it is reset on each press.
        /// </summary>
        private Vector2 dragDelta = Vector2.zero;
        /// <summary>
        /// Drag limit in y; the top row must pass below -40, and the last row above 40, for a
        /// release to trigger a load.
        /// </summary>
        private readonly float RefreshDelta = -40.0f;
        private readonly Vector3 RefreshPosition = new Vector3(0f, 90f, 0f);

        public delegate void Callback(int value);

        /// <summary>
        /// False until Init has supplied the board and post. After that it is true when the viewer
        /// is on their own board, when the post is not Secret, or when the viewer wrote it.
        /// </summary>
        private bool IsViewable
        {
            get
            {
                if (null == ui || null == boardInfo)
                {
                    return false;
                }

                return ui.IsMyBoard ||
                    false == boardInfo.Type.Equals(PrivateBoardType.Secret) ||
                    boardInfo.SenderUserId == User.Instance.UserId;
            }
        }
        public void Init(int index, bool isLast, BoardInfo board, UserPartInfo user, BoardUI ui)
        {
            this.index = index;
            this.isLast = isLast;
            this.boardInfo = board;
            this.ui = ui; // 풀로 놓여 있느 상황에 루트로 들어가면 Initialize 가 안되있을 수 있음
            if (true == this.boardInfo.SenderUserId.Equals(User.Instance.UserId))
            {
                // 자신인경우는 요청한 데이터가 없으므로 별도 처리
                this.userInfo = new UserPartInfo(User.Instance, true);
            }
            else
            {
                // 그 외에는 서버에서 받은 데이터로 정보표시
                this.userInfo = user;
            }

            long nowTimestamp = Timer.GetTimestamp(); // 현재 시간(초)
            long createTimestamp = Timer.GetTimestampFromUtcDateTime(board.CreatedAt); // 게시글 생성된 시간(초)
            // Clamped at zero, so a creation time later than the local clock shows as zero seconds
            // ago.
            int distance = Mathf.Max(0, (int)(nowTimestamp - createTimestamp)); // 둘의 차이인 지난시간

            bool isFriends = User.Instance.Follows.Contains(board.SenderUserId);
            this.friend.SetActive(isFriends);

            // 비밀글은 보이지 않도록 처리
            var profileUrl = string.Empty;
            // The profile picture url stays empty unless author info exists and the post is
            // viewable, so a locked secret post shows no picture.
            if (null != userInfo)
            {
                if (IsViewable)
                {
                    profileUrl = userInfo.ProfileUrl;
                }
            }

            var userId = null != userInfo ? userInfo.UserId : string.Empty;
            var provide = (null != userInfo) ? userInfo.IsProvideUserInfo : false;
            Profile.SetProfile(this, this.ProfileObject, profileUrl, userId, provide);

            //작성글이름 + 유저레벨 노출이 필요한 것은 공지, 일반글.
            var name = (null != userInfo) ? string.Format("{0} ({1})", userInfo.Name, userInfo.Level) : L.Get("Unknown");            
            
            // Only posts the owner wrote on their own board get notice buttons: Register on a
            // Normal post, Remove on a Notice. Secret posts get neither, and both buttons are
            // optional and null-checked.
            var isMine = ui.IsMyBoard && board.SenderUserId.Equals(User.Instance.UserId);

            if(null != this.BtnNoticeRegister)
            {
                this.BtnNoticeRegister.SetActive(isMine && board.Type.Equals(PrivateBoardType.Normal));
            }

            if(null != this.BtnNoticeRemove)
            {
                this.BtnNoticeRemove.SetActive(isMine && board.Type.Equals(PrivateBoardType.Notice));
            }

            // Notice and Normal both show the name in the default colour at the default text
            // position, and only Notice adds the background and a localized notice format. Secret
            // uses the blue name colour, the secret text position and the lock icon.
            switch (board.Type)
            {
                case PrivateBoardType.Notice:
                    this.labelName.text = L.Format(NoticeTextLKey, name);
                    this.labelName.color = DefaultNameColor;
                    this.labelName.gameObject.SetActive(true);

                    this.labelText.text = board.Text;
                    this.labelText.gameObject.transform.position = this.DefaultLabelTextPosition.transform.position;
                    this.labelTime.text = string.Format("{0} {1}", Timer.ToString(distance), L.Get("Ago"));
                    this.NoticeBg.SetActive(true);

                    this.SecretIcon.SetActive(false);

                    break;
                case PrivateBoardType.Secret:
                    if (null != userInfo)
                    {
                        this.labelName.color = SecretNameColor;
                        this.labelName.gameObject.SetActive(true);
                        if (IsViewable) // 비밀게시글
                        {
                            this.labelName.text = name;
                            this.labelText.text = board.Text;
                        }//잠금게시글
                        else
                        {
                            // A locked secret post shows only the first character of the author's
                            // name followed by asterisks, so a name such as "Abc" becomes
                            // "A*******". The name must not be empty.
                            this.labelName.text = string.Format("{0}*******", userInfo.Name.Substring(0, 1), userInfo.Level);
                            this.labelText.text = L.Get("PrivateBoard.SecretText");
                        }
                         
                    }
                    else
                    {
                        // Without author info the name is hidden entirely and only the secret
                        // placeholder text shows.
                        this.labelName.gameObject.SetActive(false);
                        this.labelText.text = L.Get("PrivateBoard.SecretText");
                    }
                    this.labelTime.text = string.Format("{0} {1}", Timer.ToString(distance), L.Get("Ago"));
                    this.labelText.gameObject.transform.position = this.SecretLabelTextPosition.transform.position;
                    this.NoticeBg.SetActive(false);

                    this.SecretIcon.SetActive(true);
                    break;
                case PrivateBoardType.Normal:
                default:
                    this.labelName.text = name;
                    this.labelName.color = DefaultNameColor;
                    this.labelName.gameObject.SetActive(true);

                    this.labelText.text = board.Text;
                    this.labelText.gameObject.transform.position = this.DefaultLabelTextPosition.transform.position;
                    this.labelTime.text = string.Format("{0} {1}", Timer.ToString(distance), L.Get("Ago"));

                    this.NoticeBg.SetActive(false);

                    this.SecretIcon.SetActive(false);
                    break;
            }

            // On their own board the player can delete every post; when visiting, only their own
            // posts.
            this.btnDel.gameObject.SetActive((false == User.Instance.IsVisiting || User.Instance.UserId == board.SenderUserId));
            SetRefreshLabel(false);
        }

        public void SetRefreshLabel(bool active)
        {
            // When shown, the label moves to RefreshPosition, 90 units up, above the row's
            // content.
            labelLoading.transform.localPosition = active ? RefreshPosition : Vector3.zero;
            labelLoading.gameObject.SetActive(active);
        }

        void Start()
        {
            labelLoading.gameObject.SetActive(false);
        }

        /// <summary>
        /// A press down resets the drag total. On release, the top row dragged below -40 triggers a
        /// full refetch. The last row dragged above 40 reveals the next held page. Any other
        /// release just hides the label. A row that is both top and last tries the refetch first.
        /// </summary>
        void OnPress(bool value)
        {
            if (true == ui.IsLoading)
            {
                return;
            }

            // Index comes from ScrollListItem; only the top row or the flagged last row reacts to
            // presses.
            if ((Index != 0) &&
                (false == isLast))
            {
                return;
            }

            // down
            if (true == value)
            {
                dragDelta = Vector2.zero;
            }
            // up
            else
            {
                if ((Index == 0) &&
                    (dragDelta.y < RefreshDelta))
                {
                    SetRefreshLabel(false);
                    StartCoroutine(ui.LoadData());
                }
                else if ((isLast) && (dragDelta.y > -RefreshDelta))
                {
                    SetRefreshLabel(false);
                    // false makes BoardUI reveal more of the posts it already holds instead of
                    // fetching them.
                    StartCoroutine(ui.LoadData(false));
                }
                else
                {
                    SetRefreshLabel(false);
                }
            }
        }

        /// <summary>
        /// Only the top row or the flagged last row accumulates drag. The refresh label shows while
        /// the running total is below -40 and hides again when the total comes back above it.
        /// </summary>
        void OnDrag(Vector2 delta)
        {
            if (true == ui.IsLoading)
            {
                return;
            }

            if ((Index != 0) &&
                (false == isLast))
            {
                return;
            }

            // 화면 스크롤
            dragDelta += delta;

            if (dragDelta.y < RefreshDelta)
            {
                SetRefreshLabel(true);
            }
            else
            {
                SetRefreshLabel(false);
            }
        }

        #region 기타

        /// <summary>
        /// Does nothing for locked secret posts. The button is turned off while the profile opens
        /// to block a second click. The player's own profile opens only when visiting.
        /// </summary>
        public void OnClickPlayerInfo()
        {
            if (false == IsViewable)
            {
                return;
            }

            if (null != this.ProfileBtn)
            {
                this.ProfileBtn.enabled = false; // 더블 클릭 방지
            }
            if ((null != userInfo) &&
                ((true == User.Instance.IsVisiting) ||
                (false == userInfo.UserId.Equals(User.Instance.UserId)))) // 방문화면이거나 내가 아닌경우에만 프로필, 자신은 스페셜 버튼에서 진입합니다
            {
                PlayerInfoUI.Show(userInfo);
            }
            if (null != this.ProfileBtn)
            {
                this.ProfileBtn.enabled = true;
            }
        }

        /// <summary>
        /// The dialog text depends on the current type. On OK the type is flipped locally before
        /// the request is sent, so the server receives the new type.
        /// </summary>
        public void ShowNoticeSettingUI()
        {
            var ui = UIManager.Instance.Open<ConfirmUI>();
            if (null != ui)
            {
                //공지 또는 일반글 생성
                ui.Text = boardInfo.Type.Equals(PrivateBoardType.Notice) ?
                    L.Get("Board.ResetNotice") : L.Get("Board.SetNotice");
                ui.OkText = L.Get("Btn.Yes");
                ui.CancelText = L.Get("Btn.No");
                ui.okCallback = new EventDelegate(() =>
                    {
                        //공지,일반형태 토글
                        boardInfo.Type = boardInfo.Type.Equals(PrivateBoardType.Notice)
                            ? PrivateBoardType.Normal : PrivateBoardType.Notice;

                        StartCoroutine(UpdateAsync());
                    });
            }  
        }

        #endregion

        #region 게시글 삭제

        public void OnRemove()
        {
            string title = L.Get("Title.BoardRemove");
            string text = string.Format("{0}\n\n{1}", boardInfo.Text, L.Get("Confirm.Delete"));

            CommonUI.Show(title, text, new EventDelegate(Remove));
        }

        public void Remove()
        {
            StartCoroutine(RemoveAsync());
        }

        /// <summary>
        /// On success the board drops the post at this row's index; on failure nothing changes
        /// locally.
        /// </summary>
        private IEnumerator RemoveAsync()
        {
            UIManager.Instance.ShowIndicator();

            string receiverUserId = User.Instance.CurrentFarmUser.UserId;
            var gameAction = new PrivateBoardRemoveAction(User.Instance.Context, receiverUserId, boardInfo.Id);
            gameAction.GameObject = this.gameObject;
            var helper = new ActionHelper<ResponseBase>(gameAction);
            yield return helper.StartCoroutine(
                (response) =>
                {
                    UIManager.Instance.HideIndicator();
                    ui.RemoveArticle(index);
                    return true;
                },
                    (response) =>
                {
                    UIManager.Instance.HideIndicator();
                    return false;
                }
            );
        }
        #endregion

        #region 공지 테그 업데이트

        /// <summary>
        /// Sends boardInfo with its type already flipped. On success BoardUI demotes any other
        /// notice and re-sorts the list.
        /// </summary>
        private IEnumerator UpdateAsync()
        {
            UIManager.Instance.ShowIndicator();
            ActionBase gameAction = new PrivateBoardUpdateAction(User.Instance.Context, boardInfo);
            gameAction.GameObject = this.gameObject;
            var helper = new ActionHelper<ResponseBoardList>(gameAction);
            yield return helper.StartCoroutine(
                (response) =>
                {
                    UIManager.Instance.HideIndicator();
                    ui.ChangeNotice(boardInfo);
                    return true;
                },
                    (response) =>
                {
                    // For any other error, the local flip is undone so the row keeps its former
                    // type.
                    UIManager.Instance.HideIndicator();
                    // A retry after a network error sends boardInfo again, so the toggle stays for it.
                    if (response.Result != ResultType.NetworkException && response.Result != ResultType.NetworkTimeout)
                        boardInfo.Type = boardInfo.Type.Equals(PrivateBoardType.Notice)
                            ? PrivateBoardType.Normal : PrivateBoardType.Notice;
                    return false;
                }
            );
        }

        #endregion
    }
}
