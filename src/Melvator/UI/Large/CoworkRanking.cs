/*
 * Shows the cooperative event's player ranking in a scroll list. Start sets the list up with zero
 * items and hides it. LoadData asks the given CoworkInfoUI to load ranks, with ShowData as the
 * completion callback. ShowData sizes the list to the number of ranked users, or shows the error
 * label when there are none. SetInfo fills each slot from the same rank list by index.
 */
using UnityEngine;

using Melvator;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    public class CoworkRanking : MonoBehaviour
    {
        public UILabel       LabelLoadError;
        public GameObject    Container;
        public ScrollList    ListUser;

        private CoworkInfoUI infoUI;
        private bool isLoaded = false;

        /// <summary>
        /// 스크롤 리스트 초기화.
        /// </summary>
        void Start()
        {
            this.ListUser.Init(0, this.SetInfo, default(Vector3));
            this.Container.SetActive(false);
        }

        /// <summary>
        /// 데이터 로딩 완료에 대한 이벤트를 등록한 다음, 데이터 로딩 요청.
        /// </summary>
        /// <param name="ui"></param>
        public void LoadData(CoworkInfoUI ui)
        {
            // Kept so ShowData and SetInfo can read RankUserInfo after loading completes.
            this.infoUI = ui;
            this.infoUI.LoadRank(new EventDelegate(this.ShowData));
        }

        /// <summary>
        /// 협동 이벤트 랭킹 정보.
        /// </summary>
        private void ShowData()
        {
            // Ignores a callback without a source and any call after the first, so the list is
            // sized only once.
            if (this.infoUI == null || this.isLoaded)
            {
                return;
            }

            this.isLoaded = true;

            int count = (this.infoUI.RankUserInfo != null) ? this.infoUI.RankUserInfo.Count : 0;

            if (this.Container != null) this.Container.SetActive(count > 0);
            if (this.LabelLoadError != null) this.LabelLoadError.gameObject.SetActive(count <= 0);
            if (this.ListUser != null) this.ListUser.UpdateData(count);
        }

        /// <summary>
        /// 스크롤뷰 슬롯 세팅.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        private void SetInfo(ScrollListItem item, int index)
        {
            HarvestRankingSlot slot = item as HarvestRankingSlot;
            if (slot == null || this.infoUI.RankUserInfo == null)
            {
                return;
            }

            // Indexes past the end of the rank list leave the slot as it was.
            if (index < this.infoUI.RankUserInfo.Count)
            {
                slot.SetSlot(this.infoUI.RankUserInfo[index]);
            }
        }
    }
}
