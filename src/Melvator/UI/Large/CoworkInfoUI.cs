/*
 * Cooperative event board with four tabs: Information, Reward, Ranking and LastResult, named by
 * CoworkInfoTab. Start accepts only the Teaser and Main states and opens the Information tab.
 * Switching tabs shows that tab's panel and has it load its data. The ranking is fetched from the
 * server once, on demand, through LoadRank, and the player's own rank is kept on
 * User.Instance.CurrentCowork.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class CoworkInfoUI : UIBase
    {
        public CoworkInformation InformationUI;
        public CoworkReward RewardUI;
        public CoworkRanking RankingUI;
        public CoworkLastResult LastResultUI;

        /// <summary>
        /// Null until a ranking fetch succeeds; LoadRank fetches only while it is null.
        /// </summary>
        public List<EventUserPartInfo> RankUserInfo;

        private CoworkInfoTab state;
        private EventInfo eventInfo;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            eventInfo = User.Instance.EventCoworkInfo;
            if (eventInfo == null || (eventInfo.State != EventState.Teaser && eventInfo.State != EventState.Main))
            {
                Close();
                return;
            }
            ShowTab(CoworkInfoTab.Information);
        }

        public void OnToggleTab(GameObject tab)
        {
            // Toggle handlers also run for the toggle being switched off.
            CoworkInfoTab next;
            if (!tab.GetComponent<UIToggle>().value || !Enum.TryParse(tab.name, out next) || next == state)
            {
                return;
            }
            ShowTab(next);
        }

        private void ShowTab(CoworkInfoTab tab)
        {
            state = tab;
            InformationUI.gameObject.SetActive(tab == CoworkInfoTab.Information);
            RewardUI.gameObject.SetActive(tab == CoworkInfoTab.Reward);
            RankingUI.gameObject.SetActive(tab == CoworkInfoTab.Ranking);
            LastResultUI.gameObject.SetActive(tab == CoworkInfoTab.LastResult);

            switch (tab)
            {
                case CoworkInfoTab.Information:
                    InformationUI.LoadData();
                    break;
                case CoworkInfoTab.Reward:
                    RewardUI.LoadData();
                    break;
                case CoworkInfoTab.Ranking:
                    RankingUI.LoadData(this);
                    break;
                case CoworkInfoTab.LastResult:
                    LastResultUI.LoadData(this);
                    break;
            }
        }

        /// <summary>
        /// Fetches the ranking when it is missing, then always runs callback, even after a failed
        /// fetch.
        /// </summary>
        public void LoadRank(EventDelegate callback)
        {
            StartCoroutine(LoadRankCoroutine(callback));
        }

        private IEnumerator LoadRankCoroutine(EventDelegate callback)
        {
            if (RankUserInfo == null)
            {
                UIManager.Instance.ShowIndicator();
                var action = new CoworkFetchRanking(User.Instance.Context, eventInfo, GameSettings.Locale) { GameObject = gameObject };
                yield return new ActionHelper<ResponseSeveralRank>(action).StartCoroutine(response =>
                {
                    UIManager.Instance.HideIndicator();
                    RankUserInfo = response.UserInfo ?? new List<EventUserPartInfo>();
                    CoworkInfo cowork = User.Instance.CurrentCowork;
                    if (cowork != null)
                    {
                        cowork.Rank = response.MyRank;
                        cowork.RankPercent = response.MyRankPercent;
                        cowork.RankShowType = response.RankShowType;
                    }
                    return true;
                }, response =>
                {
                    UIManager.Instance.HideIndicator();
                    return false;
                });
            }
            callback.Execute();
        }

        public string SetRankLabel(RankShowType showType, int rankCount, int rankPercent)
        {
            return HarvestInfoUI.SetRankLabel(showType, rankCount, rankPercent);
        }
    }
}
