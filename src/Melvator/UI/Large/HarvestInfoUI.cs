/*
 * Harvest event board with four tabs: Information, Reward, Ranking and LastResult. Start, run as a
 * coroutine, accepts only the Teaser and Main states. It loads missing master data, initialises
 * the four sub-panels and shows the banner and local period; in Main it also shows the player's
 * ranks, EP and the submit button. Switching tabs toggles panels and label objects by name and
 * reloads that panel's data. Ranking lists are fetched from the server once, on demand, through
 * LoadRank, and the results are also written back into User.Instance.CurrentHarvest. The remaining
 * buttons open other screens and close this one.
 */
using System.Runtime.Remoting.Contexts;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Response;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Network;
using Melvator.Util;
using UnityEngine;
using Melvator.Sound;
using WebSocketSharp;
using Newtonsoft.Json.Linq;
using Melvator.GameAction;
using Melvator.Helper;
using Melvator.UI.Medium;
using Melvator.UnityUtils;
using Melvator.UI.Screen;
using Melvator.GameAction.Event;
using EventState = Melvator.Struct.EventState;

namespace Melvator.UI.Large
{
    public class HarvestInfoUI : UIBase
    {
        public HarvestInformation InformationUI;
        public HarvestReward RewardUI;
        public HarvestRanking RankingUI;
        public HarvestLastResult LastResultUI;
        public GameObject EventImage;
        public UILabel LabelEventDate;

        public UILabel LabelEP;
        public UILabel LabelRankGroup;
        public UILabel LabelRankWorld;
        public GameObject BtnSubmit;

        public List<GameObject> Tabs;
        /// <summary>
        /// Each label object is shown while its name contains the active tab's name.
        /// </summary>
        public List<GameObject> LabelTabs;
        /// <summary>
        /// Null until a ranking fetch succeeds; LoadRank fetches only while either list is null.
        /// </summary>
        public List<EventUserPartInfo> GroupRankInfo;
        public List<EventUserPartInfo> WorldRankInfo;

        /// <summary>
        /// Name of the active tab. It is compared with the tab GameObject names Information,
        /// Reward, Ranking and LastResult.
        /// </summary>
        private string state;
        private bool isOpen;
        private EventInfo eventInfo;
        private HarvestSettingData eventData;
        private HarvestInfo curEvent;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        private IEnumerator Start()
        {
            eventInfo = User.Instance.HarvestInfo;
            if (eventInfo.State != EventState.Teaser && eventInfo.State != EventState.Main)
            {
                Close();
                yield break;
            }
            if (!EventConstData.Instance.HarvestSetting.ContainsKey(eventInfo.Number))
            {
                yield return NetworkBehaviour.Instance.StartCoroutine(LoginHelper.RefreshMasterData());
            }
            SoundManager.Instance.PlaySound("se094_tap_eventboard.ogg", SoundType.E_EFFECT_TYPE, requestSync : true);
            
            eventData = EventConstData.Instance.HarvestSetting[eventInfo.Number];
            // curEvent is the player's current harvest record and supplies the ranks and EP shown
            // in Main.
            curEvent = User.Instance.CurrentHarvest;

            InformationUI.gameObject.SetActive(true);
            InformationUI.Init();
            RewardUI.Init();
            RankingUI.Init(this);
            LastResultUI.Init();

            Profile.SetImageByMapping(this, EventImage,
                                      KeyCombineHelper.GetKeyHarvestBannerTop(eventInfo.Number.ToString()));

            DateTime startDate = DateTime.Parse(eventData.StartDate).ToLocalTime();
            string startDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", new object[] {startDate.Month, startDate.Day}),
                                                startDate.ToString("HH:mm"));
            DateTime endDate = DateTime.Parse(eventData.EndDate).ToLocalTime();
            string endDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", new object[] {endDate.Month, endDate.Day}),
                                              endDate.ToString("HH:mm"));
            LabelEventDate.text = string.Format("{0} ~ {1}", startDateStr, endDateStr);

            // Only the Main state shows the submit button and real ranks. In Teaser, both rank
            // labels keep the not-yet text and EP is not written.
            bool isOpen = eventInfo.State == EventState.Main;
            BtnSubmit.SetActive(isOpen);
            LabelRankGroup.text = LabelRankWorld.text = L.Get("Event.Rank.NotYet", true);
            
            if (isOpen)
            {
                // Only the world rank passes a percent, so only the world rank can be shown as a
                // percentage.
                LabelRankWorld.text = SetRankLabel(curEvent.WorldRankShowType, curEvent.RankWorld, curEvent.WorldRankPercent);
                LabelRankGroup.text = SetRankLabel(curEvent.GroupRankShowType, curEvent.RankGroup);
                LabelEP.text = StringHelper.Numbering(curEvent.EP);
            }
            
            // The default Information tab is set only while no tab has been chosen yet.
            if (string.IsNullOrEmpty(state))
            {
                state = "Information";
                InformationUI.LoadData();
                for (int i = 0; i < LabelTabs.Count; i++)
                {
                    LabelTabs[i].SetActive(LabelTabs[i].name.Contains(state));
                }
            }
        }

        public void OnToggleTab(GameObject tab)
        {
            // Toggle handlers also run for the toggle being switched off. Only a newly checked tab
            // that differs from the current one continues past this check.
            if (!tab.GetComponent<UIToggle>().value || state.Equals(tab.name))
            {
                return;
            }
            state = tab.name;
            InformationUI.gameObject.SetActive(state.Equals("Information"));
            RewardUI.gameObject.SetActive(state.Equals("Reward"));
            RankingUI.gameObject.SetActive(state.Equals("Ranking"));
            LastResultUI.gameObject.SetActive(state.Equals("LastResult"));

            for (int i = 0; i < LabelTabs.Count; i++)
            {
                LabelTabs[i].SetActive(LabelTabs[i].name.Contains(state));
            }

            // The chosen panel reloads its data on every switch, not only the first time.
            switch (state)
            {
                case "Information":
                    InformationUI.LoadData();
                    break;
                case "Reward":
                    RewardUI.LoadData();
                    break;
                case "Ranking":
                    RankingUI.LoadData();
                    break;
                case "LastResult":
                    LastResultUI.LoadData();
                    break;
            }
        }

        /// <summary>
        /// A coroutine for the caller to start. It fetches when either list is missing, then always
        /// runs callback, even after a failed fetch. After a failure the lists stay null, so the
        /// next call fetches again.
        /// </summary>
        public IEnumerator LoadRank(EventDelegate callback)
        {
            if (GroupRankInfo == null || WorldRankInfo == null)
            {
                yield return StartCoroutine(FetchRanking());
            }
            callback.Execute();
        }

        private IEnumerator FetchRanking()
        {
            // The loading indicator is hidden in both the success and the failure handler.
            UIManager.Instance.ShowIndicator();
            HarvestFetchRanking action = new HarvestFetchRanking(User.Instance.Context, eventInfo, GameSettings.Locale);
            ActionHelper<ResponseEventHarvestRanking> helper = new ActionHelper<ResponseEventHarvestRanking>(action);
            yield return helper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                GroupRankInfo = response.GroupUserInfo;
                WorldRankInfo = response.WorldUserInfo;

                // Ranks are stored on User.Instance.CurrentHarvest so they outlast this screen,
                // and curEvent is pointed at that record again.
                User.Instance.CurrentHarvest.RankWorld = response.MyWorldRank;
                User.Instance.CurrentHarvest.RankGroup = response.MyGroupRank;
                User.Instance.CurrentHarvest.WorldRankPercent = response.WorldRankPercent;
                User.Instance.CurrentHarvest.WorldRankShowType = response.WorldRankShowType;
                User.Instance.CurrentHarvest.GroupRankShowType = response.GroupRankShowType;
                curEvent = User.Instance.CurrentHarvest;

                LabelRankWorld.text = SetRankLabel(response.WorldRankShowType, response.MyWorldRank, response.WorldRankPercent);
                LabelRankGroup.text = SetRankLabel(response.GroupRankShowType, response.MyGroupRank);
                return true;
            }, 
            errorCallback: response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });
        }

        public void OnShowStory()
        {
            // Here the settings come from CurrentHarvest.EventNumber, rather than from the
            // eventInfo used by Start.
            HarvestSettingData eventData = EventConstData.Instance.HarvestSetting[User.Instance.CurrentHarvest.EventNumber];
            StoryUI ui = UIManager.Instance.Open<StoryUI> ();
            if (ui != null)
            {
                // The delegate passed to the story screen reopens this board.
                ui.Show(eventData.StoryId, null, (new EventDelegate(() =>
                                   {
                                       UIManager.Instance.Open<HarvestInfoUI>();
                                   })));
            }
            
            SoundManager.Instance.ChangeTemporaryBGM("bgm_f008_event1.ogg", true, true);
            Close();
        }

        public void OnShowSubmit()
        {
            UIManager.Instance.Open<HarvestSubmitUI>();
            Close();
        }

        public void OnShowGacha()
        {
            UIManager.Instance.Open<GachaUI>();
            Close();
        }

        public void OnShowShop()
        {
            // Opens the shop focused on the first sales entry, in enumeration order, that is a
            // boost decoration for the current event. If none is found, the board just closes.
            foreach (KeyValuePair<string, Data.SalesInformationData> data in ConstData.Instance.SalesInformation)
            {
                if (Melvator.Util.Event.IsBoostDeco(data.Value.ObjectId, curEvent.EventNumber))
                {
                    FarmUI.Instance.bottom.shop.FocusItemId = data.Value.ObjectId;
                    FarmUI.Instance.bottom.ShowShop(data.Value.ShopType);
                    break;
                }
            }
            Close();
        }

        public void OnShowRanking(GameObject tab)
        {
            if (state.Equals(tab.name))
            {
                return;
            }
            // Checking the toggle first lets OnToggleTab's value check pass. If setting the value
            // already ran OnToggleTab, the direct call stops at its state check.
            tab.GetComponent<UIToggle>().value = true;
            OnToggleTab(tab);
        }

        /// <summary>
        /// NoScore gives the no-score text. Percent uses rankPercent, and every other type uses
        /// rankCount; in both, a value of zero or less means not ranked yet. For example, Percent
        /// with 0 gives the not-yet text, and a normal rank of 1234 formats Numbering(1234) into
        /// Event.Rank.
        /// </summary>
        public static string SetRankLabel(RankShowType showType, int rankCount, int rankPercent = -1)
        {
            if (showType == RankShowType.NoScore)
            {
                return L.Get("Harvest.Result.NoScore", true);
            }
            if (showType == RankShowType.Percent)
            {
                if (rankPercent <= 0)
                {
                    return L.Get("Event.Rank.NotYet", true);
                }
                return L.Format("Harvest.Result.PercentScore", new object[] {StringHelper.Numbering(rankPercent)});
            }
            if (rankCount <= 0)
            {
                return L.Get("Event.Rank.NotYet", true);
            }
            return L.Format("Event.Rank", new object[] {StringHelper.Numbering(rankCount)});
        }
    }
}
