/*
 * Builds and shows the reward tables for the current harvest event: one tab for event-point
 * rewards, one for group rank rewards and one for world rank rewards. Init must run first to
 * capture the event info, because LoadData filters the reward data by that event's number.
 * LoadData builds the three sorted lists once and draws the event-point tab. Later tab clicks
 * through OnToggleTab only rebuild the slots from the cached lists. Rank rows are sorted by range
 * and reward type, then folded into one entry per rank range that carries all of that range's
 * rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class HarvestReward : MonoBehaviour
    {
        public UITable TableContent;
        public GameObject SlotEP;
        public GameObject SlotRank;
        public UIScrollView ScrollView;

        /// <summary>
        /// Set by the first LoadData so the reward lists are built only once; later calls leave the
        /// current tab and its slots untouched.
        /// </summary>
        private bool isInit = false;
        private string currentTab;
            
        private List<HarvestEPRewardData> dataEP;
        private List<HarvestRankRewardInfo> dataGroup;
        private List<HarvestRankRewardInfo> dataWorld;
        private EventInfo eventInfo;

        public void Init()
        {
            eventInfo = User.Instance.HarvestInfo;
        }

        public void LoadData()
        {
            if (isInit)
            {
                return;
            }

            isInit = true;
            
            SetRewardData();

            currentTab = "TabEP";
            StartCoroutine(UpdateElements());
        }

        private void SetRewardData()
        {
            // get EP reward list
            dataEP = EventConstData.Instance.HarvestEPReward.FindAll(x => x.EventId == eventInfo.Number);
            // Orders event-point rewards by ascending required points, so the lowest milestone is
            // drawn first.
            dataEP.Sort((x, y) =>
            {
                if (x.NeedEP > y.NeedEP)
                {
                    return 1;
                }
                else if (x.NeedEP < y.NeedEP)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }       
            });

            // get rank reward list
            List<HarvestRankRewardData> rawRankData = EventConstData.Instance.HarvestRankReward.FindAll(x => x.EventId == eventInfo.Number);
            // Sorts by RankFrom, then RankTo, then reward type, so all rows of one rank range sit
            // next to each other; SetRewardRank relies on this to group them.
            rawRankData.Sort((x, y) =>
            {
                if (x.RankFrom > y.RankFrom)
                {
                    return 1;
                }
                else if (x.RankFrom < y.RankFrom)
                {
                    return -1;
                }
                else
                {
                    if (x.RankTo > y.RankTo)
                    {
                        return 1;
                    }
                    else if (x.RankTo < y.RankTo)
                    {
                        return -1;
                    }
                    else
                    {
                        // Within one range, rewards of type Item come first, then Cash, then
                        // Currency; for example Currency compared with Item returns 1, which
                        // places Currency after it.
                        if (x.RankFrom == y.RankFrom && x.RankTo == y.RankTo)
                        {
                            // there might be 2 or more reward types for the same rank range
                            if (x.RewardType == y.RewardType)
                            {
                                return 0;
                            }
                            else if (x.RewardType == ObjectType.Currency && y.RewardType != ObjectType.Currency)
                            {
                                return 1;
                            }
                            else if (x.RewardType == ObjectType.Cash && y.RewardType == ObjectType.Item)
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            });

            // FindAll keeps list order, so both lists stay sorted; the local dataWorld shadows the
            // field of the same name, which is why the field is reached through this.
            List<HarvestRankRewardData> dataGrp = rawRankData.FindAll(x => x.RankingType == EventRankingType.Group);
            List<HarvestRankRewardData> dataWorld = rawRankData.FindAll(x => x.RankingType == EventRankingType.World);
            SetRewardRank(ref this.dataGroup, ref dataGrp);
            SetRewardRank(ref this.dataWorld, ref dataWorld);
        }

        private void SetRewardRank(ref List<HarvestRankRewardInfo> rewardInfo, ref List<HarvestRankRewardData> data)
        {
            // Replaces the caller's field with a fresh list through the ref parameter; data is
            // only read.
            rewardInfo = new List<HarvestRankRewardInfo>();
            for (int i = 0; i < data.Count; i++)
            {
                // A new entry starts whenever the range differs from the previous row; for
                // example, rows 1-1 Item, 1-1 Cash and 2-3 Item give two entries: 1-1 with two
                // rewards and 2-3 with one.
                if (i == 0 || data[i].RankFrom != data[i-1].RankFrom || data[i].RankTo != data[i-1].RankTo)
                {  // new group [rank from - rank to]
                    rewardInfo.Add(new HarvestRankRewardInfo(data[i].RankFrom, data[i].RankTo));
                }
                // Always appends to the latest entry, which exists because the first row always
                // opens one.
                rewardInfo[rewardInfo.Count - 1].Rewards.Add(new RewardData { Type = data[i].RewardType, DataId = data[i].RewardId, Count = data[i].RewardCount });
            }
        }

        /// <summary>
        /// The clicked object's name is the tab key: "TabEP" draws point rewards, "TabGroup" draws
        /// group ranks, and any other name draws world ranks; LoadData must have run first so that
        /// currentTab is set.
        /// </summary>
        public void OnToggleTab(GameObject go)
        {
            if (currentTab.Equals(go.name))
            {
                return;
            }

            currentTab = go.name;
            StartCoroutine(UpdateElements());
        }

        private IEnumerator UpdateElements()
        {
            // Destroy takes effect at the end of the frame, so the one-frame yield below lets the
            // old slots disappear before new ones are added and laid out.
            foreach (Transform child in TableContent.transform)
            {
                Destroy(child.gameObject);
            }

            TableContent.Reposition();
            if (ScrollView != null)
            {
                ScrollView.ResetPosition();
            }
            
            yield return null;

            if (currentTab.Equals("TabEP"))
            {
                for (int i = 0; i < dataEP.Count; i++)
                {
                    GameObject slot = NGUITools.AddChild(TableContent.gameObject, SlotEP);
                    slot.SetActive(true);
                    slot.transform.localPosition = new Vector3(0, 0, 0);

                    HarvestEPRewardSlot slotEP = slot.GetComponent<HarvestEPRewardSlot>();
                    slotEP.SetSlot(dataEP[i]);

                    // line control
                    if (slotEP.LineDot != null)
                    {
                        // The dotted divider is hidden on the last slot, so lines appear only
                        // between rows.
                        slotEP.LineDot.SetActive(!(i == dataEP.Count - 1));
                    }
                }
            }
            else
            {
                List<HarvestRankRewardInfo> dataRank = currentTab.Equals("TabGroup") ? dataGroup : dataWorld;
                for (int i = 0; i < dataRank.Count; i++)
                {
                    GameObject slot = NGUITools.AddChild(TableContent.gameObject, SlotRank);
                    slot.SetActive(true);
                    slot.transform.localPosition = new Vector3(0, 0, 0);

                    HarvestRankRewardSlot slotEP = slot.GetComponent<HarvestRankRewardSlot>();
                    slotEP.SetSlot(dataRank[i]);
                    if (slotEP.LineDot != null)
                    {
                        slotEP.LineDot.gameObject.SetActive(!(i == dataRank.Count - 1));
                    }
                }
            }
            // Repositioning after all slots exist lays them out in table order; resetting the
            // scroll view then returns it to the top of the new content.
            TableContent.Reposition();
            
            if (ScrollView != null)
            {
                ScrollView.ResetPosition();
            }
            
            yield return null;    
        }
    }
}
