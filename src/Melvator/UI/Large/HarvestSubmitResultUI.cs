/*
 * Shows the result of a harvest event submission. SetInfo fills the fixed parts: the NPC portrait,
 * the banner, the event period, the group and world ranks and the previous EP total. It then
 * starts a coroutine that counts up the earned EP and lays out the reward slots. The coroutine
 * stores the earned experience, level and game money in fields, and OnOk credits those stored
 * amounts before closing. The event settings are looked up by the user's current harvest event
 * number, so User.Instance.HarvestInfo must be set before SetInfo runs.
 */
using UnityEngine;
using System.Collections;
using Melvator.Util;
using Melvator.Struct;
using Melvator.Data;
using System;
using Melvator.UI.Slot;
using Melvator.Farm;
using Melvator.Action;
using Melvator.Response;

namespace Melvator.UI.Large
{
    public class HarvestSubmitResultUI : UIBase
    {
        public GameObject EventImage;
        public UILabel LabelEventDate;
        public UILabel LabelEP;
        public UILabel LabelRankGroup;
        public UILabel LabelRankWorld;
        public UILabel LabelEPTotal;
        public UILabel LabelEPBonus;
        public UILabel LabelExp;
        public UILabel LabelGameMoney;
        public GameObject RewardSlot;
        public UIGrid GridReward;
        public GameObject ScrollBar;
        public GameObject LabelEPReward1;
        public GameObject LabelEPReward2;
        public GameObject LabelNoReward;
        public GameObject BtnOk;
        public UISprite[] NpcImages;

        private EventInfo eventGeneralInfo;
        private HarvestSettingData eventData;
        /// <summary>
        /// Set by SetInfoCoroutine and read by OnOk; until the coroutine runs they hold the int
        /// default of zero.
        /// </summary>
        private int earnedExp;
        private int earnedLevel;
        private int earnedGameMoney;

        public HarvestSubmitResultUI()
        {

        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        public void SetInfo(ref ResponseEventHarvestSubmit res)
        {
            eventGeneralInfo = User.Instance.HarvestInfo;
            eventData = EventConstData.Instance.HarvestSetting[eventGeneralInfo.Number];
            if (NpcImages != null)
            {
                // Shows every portrait whose GameObject name equals the event's NpcName and hides
                // the rest; if none matches, the first portrait is shown instead.
                bool isOK = false;
                for (int i = 0; i < NpcImages.Length; i++)
                {
                    if (NpcImages[i] == null)
                        continue;

                    if (NpcImages[i].gameObject.name.Equals(eventData.NpcName))
                    {
                        isOK = true;
                        NpcImages[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        NpcImages[i].gameObject.SetActive(false);
                    }
                }

                if (!isOK && NpcImages.Length > 0)
                    NpcImages[0].gameObject.SetActive(true);
            }
            Profile.SetImageByMapping(this, EventImage,
                                        KeyCombineHelper.GetKeyHarvestBannerTop(eventGeneralInfo.Number.ToString()),
                                        null);
            // Both dates are parsed from the settings strings, converted to local time, and shown
            // as a localized month/day plus HH:mm, joined as start ~ end.
            DateTime startTime = DateTime.Parse(eventData.StartDate).ToLocalTime();
            string startDateString = string.Format("{0} {1}", L.Format("Time.MonthDay", startTime.Month, startTime.Day), startTime.ToString("HH:mm"));
            DateTime endTime = DateTime.Parse(eventData.EndDate).ToLocalTime();
            string endDateString = string.Format("{0} {1}", L.Format("Time.MonthDay", endTime.Month, endTime.Day), endTime.ToString("HH:mm"));
            LabelEventDate.text = string.Format("{0} ~ {1}", startDateString, endDateString);
            LabelRankGroup.text = HarvestInfoUI.SetRankLabel(res.GroupRankShowType, res.GroupRank);
            LabelRankWorld.text = HarvestInfoUI.SetRankLabel(res.WorldRankShowType, res.WorldRank, res.WorldRankPercent);
            // Starts from the total before this submission; the coroutine counts it upward.
            LabelEP.text = StringHelper.Numbering(res.EPInfo.EPTotalPrev);

            StartCoroutine(SetInfoCoroutine(res));
        }

        private IEnumerator SetInfoCoroutine(ResponseEventHarvestSubmit res)
        {
            earnedExp = res.EarnedExp;
            earnedLevel = res.EarnedLevel;
            // Uses the EarnCurrency entry for id 10100000 when the dictionary has that key,
            // otherwise falls back to EarnedGameMoney.
            earnedGameMoney = res.EarnCurrency.ContainsKey("10100000") ? res.EarnCurrency["10100000"] : res.EarnedGameMoney;

            LabelExp.text = string.Format("{0} + {1}", L.Get("Harvest.Result.Exp"), StringHelper.Numbering(earnedExp));
            LabelGameMoney.text = string.Format("{0} + {1}", L.Item("10100000"), StringHelper.Numbering(earnedGameMoney));

            yield return new WaitForSeconds(0.5f);

            int basicEP = 0;
            // Counts the basic EP up in about 20 steps, one step every 0.05 s, and each step is at
            // least 1. Example: EPBasic 45 gives a unit of 2, so the label shows 2, 4, ... 44 and
            // then 45, clamped by Mathf.Min. With EPBasic 0 the loop never runs and LabelEPTotal
            // keeps its old text.
            int unit = Mathf.Max(res.EPInfo.EPBasic / 20, 1);
            while (basicEP < res.EPInfo.EPBasic)
            {
                basicEP = Mathf.Min(basicEP + unit, res.EPInfo.EPBasic);
                LabelEPTotal.text = StringHelper.Numbering(basicEP);
                LabelEP.text = StringHelper.Numbering(res.EPInfo.EPTotalPrev + basicEP);
                yield return new WaitForSeconds(0.05f);
            }

            // The bonus uses the same stepping, and its running value is added on top of the full
            // basic EP already shown in LabelEP.
            if (res.EPInfo.GetEPBonus() > 0)
            {
                yield return new WaitForSeconds(0.3f);

                int bonusEP = 0;
                unit = Mathf.Max(res.EPInfo.GetEPBonus() / 20, 1);
                while (bonusEP < res.EPInfo.GetEPBonus())
                {
                    bonusEP = Mathf.Min(bonusEP + unit, res.EPInfo.GetEPBonus());
                    LabelEPBonus.text = string.Format("+ {0}", StringHelper.Numbering(bonusEP));
                    LabelEP.text = StringHelper.Numbering(res.EPInfo.EPTotalPrev + basicEP + bonusEP);
                    yield return new WaitForSeconds(0.05f);
                }
            }

            yield return new WaitForSeconds(0.3f);

            bool hasReward = res.EPInfo.Rewards.Count > 0;
            LabelEPReward1.SetActive(hasReward);
            LabelEPReward2.SetActive(hasReward);
            LabelNoReward.SetActive(!hasReward);

            // With four or more rewards the grid is pivoted left and moved to x -120; with fewer,
            // the grid keeps its prefab placement.
            if (hasReward && res.EPInfo.Rewards.Count >= 4)
            {
                GridReward.pivot = UIWidget.Pivot.Left;
                GridReward.transform.localPosition = new Vector3(-120f, 0f, 0f);
            }

            for (int i = 0; i < res.EPInfo.Rewards.Count; i++)
            {
                DataInfo data = res.EPInfo.Rewards[i];
                // Each reward gets a fresh clone of the RewardSlot template under the grid, which
                // is activated and filled by HarvestSubmitItemSlot.SetSlotReward.
                GameObject go = NGUITools.AddChild(GridReward.gameObject, RewardSlot);
                go.SetActive(true);
                HarvestSubmitItemSlot item = go.GetComponent<HarvestSubmitItemSlot>();
                item.SetSlotReward(data);
            }
            GridReward.Reposition();

            // Waits one frame after Reposition and then another 0.4 s before showing the OK
            // button.
            yield return null;

            yield return new WaitForSeconds(0.4f);

            BtnOk.SetActive(true);
        }

        public void OnOk()
        {
            // Credits the experience, level and game money recorded by the coroutine, then closes
            // the window.
            User.Instance.EventEarnExp(gameObject, earnedExp, earnedLevel);
            User.Instance.EventEarnCurrency(gameObject, "10100000", earnedGameMoney);
            Close();
        }
    }
}
