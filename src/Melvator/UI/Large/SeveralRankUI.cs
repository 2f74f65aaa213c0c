/*
 * The trophy hall: this week's rankings, one tab per ranking kind. Choosing a tab fetches that
 * ranking and shows the player's own rank and the ranked players in a scroll list. The sticker
 * button opens the player's sticker book, whose back button returns here.
 */
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Slot;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class SeveralRankUI : UIBase
    {
        /// <summary>
        /// One tab per SeveralRankType, in the enum's order.
        /// </summary>
        public List<UIToggle> Tabs;
        public UILabel LabelTitle;
        public UILabel LabelMyScore;
        public UILabel LabelMyRank;
        public GameObject LabelNoList;
        public ScrollList List;

        private List<EventUserPartInfo> rankInfo = new List<EventUserPartInfo>();
        private SeveralRankType currentType;
        /// <summary>
        /// Set while a ranking request is running; Show drops every call until the response or
        /// failure callback clears it, so only one request runs at a time and a tab tapped
        /// meanwhile is not queued.
        /// </summary>
        private bool isFetching;

        void Start()
        {
            // The list starts empty; each response resizes it with UpdateData and SetSlot fills
            // the rows.
            List.Init(0, SetSlot);
            Show(SeveralRankType.BoardQuest);
        }

        public void OnClickTab(GameObject tab)
        {
            // FindIndex gives -1 for an object that is not in Tabs, which is ignored; a found
            // position is cast straight to the enum, so the third tab (index 2) shows the type
            // whose value is 2.
            int index = Tabs.FindIndex(x => x.gameObject == tab);
            if (index >= 0)
                Show((SeveralRankType)index);
        }

        public void Show(SeveralRankType type)
        {
            if (isFetching)
                return;
            isFetching = true;
            currentType = type;
            // The title key is built from the enum name, so a type called BoardQuest reads
            // Rank.BoardQuest.
            LabelTitle.text = L.Get(string.Format("Rank.{0}", type));
            UIManager.Instance.ShowIndicator();

            var helper = new ActionHelper<ResponseSeveralRank>(new FetchSeveralRankAction(User.Instance.Context, type) { GameObject = gameObject });
            helper.StartCoroutine(response =>
            {
                isFetching = false;
                UIManager.Instance.HideIndicator();
                if (currentType != type)
                    return true;

                // A null player list becomes an empty one, so the no-list label, UpdateData and
                // SetSlot all see zero rows.
                rankInfo = response.UserInfo ?? new List<EventUserPartInfo>();
                LabelMyScore.text = StringHelper.Numbering(response.MyScore);
                // HarvestInfoUI.SetRankLabel turns the show type, rank and percent into the rank
                // text.
                LabelMyRank.text = HarvestInfoUI.SetRankLabel(response.RankShowType, response.MyRank, response.MyRankPercent);
                LabelNoList.SetActive(rankInfo.Count == 0);
                List.UpdateData(rankInfo.Count);
                return true;
            }, response =>
            {
                // Failure also clears the flag and hides the indicator, so another tab can be
                // fetched afterwards.
                isFetching = false;
                UIManager.Instance.HideIndicator();
                return false;
            });
        }

        private void SetSlot(ScrollListItem item, int index)
        {
            HarvestRankingSlot slot = item as HarvestRankingSlot;
            // Rows past the end of the current list are left as they are.
            if (slot != null && index < rankInfo.Count)
                slot.SetSlot(rankInfo[index]);
        }

        public void OnClickStickerBook()
        {
            StickerBookUI ui = UIManager.Instance.Open<StickerBookUI>();
            if (ui != null)
                ui.Show(User.Instance.UserId, true);
            // The sticker book opens with the player's own id before this screen closes.
            Close();
        }

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
