/*
 * Fetches the adventure ranking from the server and shows it in a recycled scroll list, with the
 * player's own rank in a separate slot. Start sets up the list empty, waits a frame, then requests
 * the ranking. On success it fills the player's own slot and sizes the list to the ranking count.
 * The list calls SetSlot to bind each visible row to its entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Adv;
using Melvator.GameAction.Login;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class AdvRankUI : UIBase
    {
        /// <summary>
        /// Added to twice the score label width to size the highlight behind the score.
        /// </summary>
        private const int EffectMargin = 46;

        public AdvRankSlot MyRankSlot;

        public UILabel LabelMyScore;
        public UISprite EffectLabelMyScore;
        public GameObject LabelNoList;
        public GameObject LabelError;

        public ScrollList List;

        private List<AdvRankInfo> rankInfo;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            MyRankSlot.gameObject.SetActive(false);

            List.ConsiderChildrenBounds = false;
            List.Init(0, new ScrollList.ChangeIndexDelegate(SetSlot));

            yield return null;

            LabelNoList.SetActive(false);
            LabelError.SetActive(false);

            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseAdvRank> helper = new ActionHelper<ResponseAdvRank>(
                new AdvFetchRankAction(User.Instance.Context) { GameObject = this.gameObject });
            yield return helper.StartCoroutine(delegate(ResponseAdvRank response)
            {
                UIManager.Instance.HideIndicator();

                rankInfo = response.RankList;
                UserPartInfo info = new UserPartInfo(User.Instance);
                AdvRankInfo myInfo = new AdvRankInfo(response.MyScore, response.MyRank, info);

                MyRankSlot.SetSlot(myInfo);
                MyRankSlot.gameObject.SetActive(true);

                // Example: a label 50 wide gives a highlight 146 high.
                EffectLabelMyScore.height = (LabelMyScore.width * 2) + EffectMargin;

                // A null or empty ranking shows the empty-list label and leaves the list at zero
                // rows.
                if ((rankInfo == null) || (rankInfo.Count <= 0))
                {
                    LabelNoList.SetActive(true);
                    return true;
                }

                List.UpdateData(rankInfo.Count);
                return true;
            }, delegate(ResponseAdvRank response)
            {
                UIManager.Instance.HideIndicator();
                LabelError.SetActive(true);
                return false;
            });
        }

        /// <summary>
        /// Called by the list only after UpdateData, so rankInfo is already set when an index is
        /// read.
        /// </summary>
        private void SetSlot(ScrollListItem item, int index)
        {
            AdvRankSlot slot = (AdvRankSlot)item;
            slot.SetSlot(rankInfo[index]);
        }
    }
}
