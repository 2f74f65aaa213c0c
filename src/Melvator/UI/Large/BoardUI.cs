/*
 * Shows one farm's private message board as a scrolling list. The posts are fetched from the
 * server, and more of them are revealed a page at a time. Start resets the state, sets up the
 * owner's tab and profile, then runs LoadData. LoadData either fetches the post list through
 * PrivateBoardFetchAction or, when passed false, only reveals more of the posts already held. Both
 * paths end in UpdateBoardList, which merges author info, sorts the posts, grows the visible row
 * count and records the highest post id. BoardSlot rows call back into LoadData, RemoveArticle and
 * ChangeNotice, and IsLoading keeps those calls from overlapping a running load.
 */
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.Board;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class BoardUI : UIBase
    {
        #region UI

        public UILabel labelChannel; // 채널
        public UIInput inputChannel; // 채널 입력창
        public UIButton btnChannel; // 채널 버튼

        public List<GameObject> tabs; // 탭
        public UILabel labelTab;

        public ScrollList list;
        public LoadingSpin spin;

        public GameObject ProfileObject; // 개인게시판의 경우에만 유저의 프로필이 존재함
        public GameObject Scrollbar; // 길드여부에 따라 보이지 않을수 있음

        public UILabel LabelNoList; // 로딩 후 아무도 없을 때 보임

        #endregion

        /// <summary>
        /// Set for the whole of LoadData so that a second call returns at once; BoardSlot also
        /// reads it to ignore presses and drags during a load.
        /// </summary>
        public bool IsLoading;
        /// <summary>
        /// True once every held post has a row, that is, when privateListCount has reached
        /// boardList.Count.
        /// </summary>
        public bool IsLast;

        /// <summary>
        /// Replaced whole by each fetch, and kept sorted with notices first and then by descending
        /// Id.
        /// </summary>
        private List<BoardInfo> boardList;

        /// <summary>
        /// Number of rows handed to the scroll list; each update caps it at boardList.Count.
        /// </summary>
        private int privateListCount;
        /// <summary>
        /// Author details keyed by sender user id. Entries are only ever added, so the first info
        /// received for a user is the one kept.
        /// </summary>
        private Dictionary<string, UserPartInfo> userInfo;
        /// <summary>
        /// Highest post Id held, or -1 when there are no posts; it is handed to BoardWriteUI when
        /// writing.
        /// </summary>
        private long lastId;

        public bool IsMyBoard { get { return (false == User.Instance.IsVisiting); } }

        #region init

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        void Start()
        {
            IsLoading = false;
            IsLast = false;
            boardList = new List<BoardInfo>();

            privateListCount = 0;
            userInfo = new Dictionary<string, UserPartInfo>();
            
            lastId = -1;

            // The list starts with no rows; InitSlot fills each row when the scroll list asks for
            // it.
            list.Init(0, InitSlot);
            
            var user = User.Instance.CurrentFarmUser;
            labelTab.text = user.Info.Name;

            // On the player's own farm only the picture url is passed; when visiting, the owner's
            // id and true are passed as well.
            if (false == User.Instance.IsVisiting)
            {
                Util.Profile.SetProfile(this, ProfileObject, user.Info.ProfileUrl);
            }
            else
            {
                Util.Profile.SetProfile(this, ProfileObject, user.Info.ProfileUrl, user.UserId, true);
            }

            StartCoroutine(LoadData());
        }

        /// <summary>
        /// With needToLoad true the posts are fetched from the server; with false no request is
        /// made and only another page of the held posts is revealed.
        /// </summary>
        public IEnumerator LoadData(bool needToLoad = true)
        {
            if (true == IsLoading)
            {
                yield break;
            }
            IsLoading = true;

            if (true == needToLoad)
            {
                UIManager.Instance.ShowIndicator();

                string receiverUserId = User.Instance.CurrentFarmUser.UserId;
                ActionBase gameAction = new PrivateBoardFetchAction(User.Instance.Context, receiverUserId, -1);
                gameAction.GameObject = this.gameObject;
                var helper = new ActionHelper<ResponseBoardList>(gameAction);
                yield return helper.StartCoroutine(
                    (response) =>
                    {
                        UIManager.Instance.HideIndicator();
                        UpdateBoardList(helper.Response);
                        return true;
                    },
                    (response) =>
                    {
                        UIManager.Instance.HideIndicator();
                        // On failure the held list is left as it is, and the empty label shows
                        // only if no rows were visible before.
                        LabelNoList.gameObject.SetActive(privateListCount <= 0);
                        return false;
                    }
                );
            }
            else
            {
                // Passing null keeps boardList and userInfo as they are, and isNew false makes the
                // visible count grow by Define.BoardListCount.
                UpdateBoardList(null, null, false);
            }

            // Cleared only after the request coroutine has finished, so no refresh can start while
            // a fetch is still in flight.
            IsLoading = false;
        }

        /// <summary>
        /// Called by the scroll list for each row it shows; index stays below boardList.Count
        /// because the list was given privateListCount rows.
        /// </summary>
        private void InitSlot(ScrollListItem item, int index)
        {
            var slot = item as BoardSlot;
            var board = boardList[index];
            var user = userInfo.ContainsKey(board.SenderUserId) ? userInfo[board.SenderUserId] : null;
            // Once all posts are shown, no row is flagged as last. Otherwise only rows at
            // privateListCount - 1 or beyond are flagged, which lets that slot pull for the next
            // page. Example: 20 rows are visible and more posts are held, so row 19 is flagged and
            // row 18 is not.
            var isLast = (false == IsLast);
            if (true == isLast)
            {
                isLast = (index >= privateListCount - 1);
            }
            slot.Init(index, isLast, board, user, this);
        }

        #endregion

        #region 리스트 내부 조작

        #region 게시글 정보 갱신

        /// <summary>
        /// Unpacks a successful fetch; response must not be null.
        /// </summary>
        public void UpdateBoardList(ResponseBoardList response)
        {
            UpdateBoardList(response.BoardLists, response.UserInfo);
        }

        public void UpdateBoardList(List<BoardInfo> addedList, Dictionary<string, UserPartInfo> addedUserInfo, bool isNew = true)
        {
            int addedCount = 0;
            if (null != addedList)
            {
                addedCount = addedList.Count;
                // The new list replaces the old one rather than being added to it, so addedCount
                // is the size of the whole fetched list.
                boardList = addedList;
            }

            if (null != addedUserInfo)
            {
                foreach (var v in addedUserInfo)
                {
                    if (false == userInfo.ContainsKey(v.Key))
                    {
                        userInfo.Add(v.Key, v.Value);
                    }
                }
            }

            // Notices sort before every other type, and otherwise larger Ids come first. Example:
            // Ids 5 (notice), 7 and 9 sort as 5, 9, 7.
            boardList.Sort(delegate(BoardInfo x, BoardInfo y)
            {
                //공지여부
                if (x.Type.Equals(PrivateBoardType.Notice) && !y.Type.Equals((PrivateBoardType.Notice)))
                {
                    return -1;
                }
                else if (!x.Type.Equals(PrivateBoardType.Notice) && y.Type.Equals(PrivateBoardType.Notice))
                {
                    return 1;
                }

                //최신순
                return y.Id.CompareTo(x.Id);
            });

            LabelNoList.gameObject.SetActive(boardList.Count <= 0);

            if (boardList.Count > 0)
            {
                // A fetch adds the fetched count and local paging adds a page, then the sum is
                // capped. Example: 10 rows visible and 30 posts fetched gives 40, capped to 30. A
                // ChangeNotice call adds 0, so the count stays the same and only the order
                // changes.
                int visibleCount = isNew ? addedCount : Define.BoardListCount;
                this.privateListCount += visibleCount;
                this.privateListCount = Mathf.Min(this.privateListCount, boardList.Count);
                this.IsLast = this.privateListCount >= boardList.Count;

                this.list.UpdateData(this.privateListCount, isNew);
            }

            this.lastId = GetLastId();

            // The highest id is saved under "<userId>.PollingPrivateBoardLastId" only when the
            // player is on their own board.
            if (false == User.Instance.IsVisiting)
            {
                PlayerPrefs.SetString(string.Format("{0}.{1}", User.Instance.UserId, "PollingPrivateBoardLastId"), this.lastId.ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Linear scan for the largest Id; returns -1 for an empty list.
        /// </summary>
        private long GetLastId()
        {
            long lastId = -1;
            if (boardList.Count > 0)
            {
                for (int i = 0; i < boardList.Count; ++i)
                {
                    if (boardList[i].Id > lastId)
                    {
                        lastId = boardList[i].Id;
                    }
                }
            }

            return lastId;
        }
        #endregion

        /// <summary>
        /// index is the row index given to the slot in Init. The post is dropped locally without a
        /// reload, and the visible count shrinks by one.
        /// </summary>
        public void RemoveArticle(int index)
        {
            boardList.RemoveAt(index);
            privateListCount -= 1;

            this.list.UpdateData(privateListCount, false);
            // The empty label shows when no rows are visible or no posts remain.
            LabelNoList.gameObject.SetActive((privateListCount <= 0) || (boardList.Count <= 0));
        }

        #endregion

        #region 게시판 관련

        public void OnBoardWrite()
        {
            // The write popup receives this board, so it can refresh it, and the current highest
            // id.
            var ui = UIManager.Instance.Open<BoardWriteUI>();
            if (null != ui)
            {
                ui.SetInfo(this, lastId);
            }
        }

        public void OnBoardRefresh()
        {
            // Starts a full server reload; it does nothing if a load is already running.
            StartCoroutine(LoadData());
        }

        #endregion

        #region 사이드 메뉴

        /// <summary>
        /// Runs after the server accepts a notice toggle. Every other notice is turned Normal
        /// locally, so at most this post remains a notice. UpdateBoardList is then called with no
        /// list, which re-sorts the posts without changing the visible count.
        /// </summary>
        public void ChangeNotice(BoardInfo boardInfo)
        {
            for(int i = 0; i < boardList.Count;++i)
            {
                if(boardList[i].Id != boardInfo.Id && boardList[i].Type.Equals(PrivateBoardType.Notice))
                {
                    boardList[i].Type = PrivateBoardType.Normal;
                }
            }

            UpdateBoardList(null, null);
        }

        #endregion
    }
}
