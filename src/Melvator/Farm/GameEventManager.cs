/*
 * Turns global game events into visible feedback, analytics and platform calls for the farm scene.
 * Awake subscribes every handler to the static GameEvent events and OnDestroy removes the same
 * eleven, so the static delegates don't keep a destroyed manager; a handler added to one list must
 * be added to the other. Item and currency handlers ignore zero counts, look the item up in
 * ConstData or switch on the currency id, then play drop effects, refresh the storage gauge or log
 * resource analytics. Achievement events update Google Play Games progress or show completion UI,
 * and farm switches are forwarded to Farm.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Analytics;
using Melvator.Data;
using Melvator.GameEvent;
using Melvator.Log;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using GooglePlayGames;
using Melvator.Helper;
using Melvator.Social;

namespace Melvator.Farm
{
    public class GameEventManager : MonoBehaviour
    {
        private void Awake()
        {
            GameEvent.GameEvent.Exp += OnExp;
            GameEvent.GameEvent.Level += OnLevel;
            GameEvent.GameEvent.ItemEarn += OnItemEarn;
            GameEvent.GameEvent.ItemSpend += OnItemSpend;
            GameEvent.GameEvent.CurrencyEarn += OnCurrencyEarn;
            GameEvent.GameEvent.CurrencySpend += OnCurrencySpend;
            GameEvent.GameEvent.AchievementIncrement += OnAchievementIncrement;
            GameEvent.GameEvent.AchievementComplete += OnAchievementComplete;
            GameEvent.GameEvent.FacilityAdded += OnFacilityAdded;
            GameEvent.GameEvent.FacilityRemoved += OnFacilityRemoved;
            GameEvent.GameEvent.SwitchFarm += OnSwitchFarm;
        }

        protected virtual void OnDestroy()
        {
            GameEvent.GameEvent.Exp -= OnExp;
            GameEvent.GameEvent.Level -= OnLevel;
            GameEvent.GameEvent.ItemEarn -= OnItemEarn;
            GameEvent.GameEvent.ItemSpend -= OnItemSpend;
            GameEvent.GameEvent.CurrencyEarn -= OnCurrencyEarn;
            GameEvent.GameEvent.CurrencySpend -= OnCurrencySpend;
            GameEvent.GameEvent.AchievementIncrement -= OnAchievementIncrement;
            GameEvent.GameEvent.AchievementComplete -= OnAchievementComplete;
            GameEvent.GameEvent.FacilityAdded -= OnFacilityAdded;
            GameEvent.GameEvent.FacilityRemoved -= OnFacilityRemoved;
            GameEvent.GameEvent.SwitchFarm -= OnSwitchFarm;
        }

        //
        // Handler
        //
        private void OnExp(object sender, ExpEventArgs e)
        {
            // The as cast yields null when sender isn't a GameObject, and that null is passed on.
            DropItem.EarnExp(sender as GameObject, e.Exp);
        }

        private void OnLevel(object sender, LevelEventArgs e)
        {
            // A LevelUp of zero or less triggers none of the menu refresh, popup or retention
            // logging below.
            if (e.LevelUp <= 0)
            {
                return;
            }

            FarmUI.Instance.CheckMenu();
            UIManager.Instance.Push<LevelUpUI>();
            HappySecondsObject.Instance.OnLevelUp();
            Analytics.Logger.Retention.Level();
        }

        private void OnItemEarn(object sender, ItemEventArgs e)
        {
            if (e.Count == 0)
            {
                return;
            }

            ItemData itemData;
            // Ids missing from the item table are dropped silently.
            if (!ConstData.Instance.Item.TryGetValue(e.DataId, out itemData))
            {
                return;
            }

            // Product-type items produce no feedback here; every other type goes through the
            // branch below.
            if (itemData.Type == Types.ItemType.Product)
            {
            }
            else
            {
                // With ShowDropItem the drop effect plays; otherwise only the storage gauge for
                // that item is refreshed, passing ShowGauge along.
                if (e.ShowDropItem)
                {
                    DropItem.EarnItem(e.DataId, sender as GameObject, e.Count, itemData.Type, e.ShowGauge, e.ShowBonus);
                }
                else
                {
                    FarmUI.Instance.storageGauge.Refresh(e.DataId, e.ShowGauge);
                }

                // Gaining expansion material asks every facility with the MelvatorHouse or Storage
                // id to create its expand-storage indicator.
                if (itemData.Type == Types.ItemType.StorageExpansionMaterial)
                {
                    foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
                    {
                        if (pair.Value.DataId == Define.MelvatorHouseId || pair.Value.DataId == Define.StorageId)
                        {
                            pair.Value.CreateExpandStorageIndicator();
                        }
                    }
                }
            }
        }

        private void OnItemSpend(object sender, ItemEventArgs e)
        {
            if (e.Count == 0)
            {
                return;
            }

            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(e.DataId, out itemData))
            {
                return;
            }

            // Spending material can leave storage no longer expandable; each house or storage
            // facility holding an ExpandStorageIndicator loses it when CheckExpandableStorage
            // returns false, and the reference is nulled.
            if (itemData.Type == Types.ItemType.StorageExpansionMaterial)
            {
                IEnumerable<Facility> facilities = Farm.Instance.Terrain.Facilities.Select(pair => pair.Value).Where(x => x.DataId == Define.MelvatorHouseId || x.DataId == Define.StorageId);
                if (facilities == null || facilities.Count() == 0)
                {
                    return;
                }

                foreach (Facility facility in facilities)
                {
                    var indicator = facility.Indicator as ExpandStorageIndicator;
                    if (indicator != null && !CommonHelper.CheckExpandableStorage(facility.DataId))
                    {
                        Destroy(facility.Indicator.gameObject);
                        facility.Indicator = null;
                    }
                }
            }
        }

        private void OnCurrencyEarn(object sender, CurrencyEventArgs e)
        {
            if (e.Count == 0)
            {
                return;
            }

            // Ids not listed produce no effect. The first id always drops and logs, the second
            // logs even without ShowDropItem, the four grouped ids drop only with ShowDropItem,
            // and the last group always uses the generic EarnEtc drop.
            switch (e.DataId)
            {
                case "10200000":
                    DropItem.EarnCash(sender as GameObject, e.Count);
                    Analytics.Logger.Resource.EarnCash(e.Count);
                    break;
                case "10100000":
                    if (e.ShowDropItem)
                    {
                        DropItem.EarnGameMoney(sender as GameObject, e.Count);
                    }
                    Analytics.Logger.Resource.EarnGameMoney(e.Count);
                    break;
                case "10600000":
                    DropItem.EarnSlotTicket(e.DataId, sender as GameObject, e.Count);
                    break;
                case "10700000":
                case "10700010":
                case "10700020":
                case "10700030":
                {
                    if (e.ShowDropItem)
                    {
                        DropItem.EarnMelvatorPoint(e.DataId, sender as GameObject, e.Count);
                    }
                    break;
                }
                case "10400000":
                case "10500000":
                case "10300000":
                case "10900000":
                    DropItem.EarnEtc(e.DataId, sender as GameObject, e.Count);
                    break;
            }
        }

        private void OnCurrencySpend(object sender, CurrencyEventArgs e)
        {
            if (e.Count == 0)
            {
                return;
            }

            // Only these two ids are logged on spend; others are ignored.
            if (e.DataId == "10100000")
            {
                Analytics.Logger.Resource.SpendGameMoney(e.Count);
            }
            else if (e.DataId == "10200000")
            {
                Analytics.Logger.Resource.SpendCash(e.Count);
            }
        }

        private void OnAchievementIncrement(object sender, AchievementIncrementEventArgs e)
        {
			// Progress is pushed only on PRODUCTION_GLOBAL builds, with Google logged in and a
			// non-empty code.
			if (Version.DeployTarget != Types.DeployTarget.PRODUCTION_GLOBAL)
			{
				return;
			}
			
            if (SocialPlugin.GetInstance(Types.SocialType.GOOGLE).IsLoggedIn() && ! string.IsNullOrEmpty(e.Code))
            {
                var achievement = PlayGamesPlatform.Instance.GetAchievement(e.Code);
                // TotalCount is an absolute step count, so only the difference is sent, e.g.
                // CurrentSteps 3 and TotalCount 10 increments by 7; non-incremental achievements,
                // or ones already at or past the total, are left alone, and the result callback is
                // ignored.
                if (achievement != null && achievement.IsIncremental && e.TotalCount > 0 && achievement.CurrentSteps < e.TotalCount)
                {
                    PlayGamesPlatform.Instance.IncrementAchievement(e.Code, e.TotalCount - achievement.CurrentSteps, (bool success) => { });
                }
            }
        }

        private void OnAchievementComplete(object sender, AchievementEventArgs e)
        {
            AchievementCompleteUI.Show(e.DataId, e.Type);

            // Only the first facility with HouseId gets the achievement indicator; the loop breaks
            // after it.
            foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
            {
                if (pair.Value.DataId.Equals(Define.HouseId))
                {
                    pair.Value.ShowAchievementIndicator();
                    break;
                }
            }
        }

        /// <summary>
        /// Facility add and remove events are subscribed but do nothing.
        /// </summary>
        private void OnFacilityAdded(object sender, FacilityEventArgs e)
        {
        }

        private void OnFacilityRemoved(object sender, FacilityEventArgs e)
        {
        }

        private void OnSwitchFarm(object sender, CommonEventArgs e)
        {
            // Farm handles the switch with the original sender and arguments.
            Farm.Instance.OnSwitchFarm(sender, e);
        }
    }
}
