/*
 * Lets the player choose produce from three event facilities and hand it in for event points.
 * Start loads the event settings, closes the screen outside the main phase, and builds one list
 * per facility, sorted by unlock level. Picking an item opens a count popup. Its callback updates
 * selectedItems and calls ArrangeItems, which recomputes points and bonuses, redraws the selected
 * slots and then refreshes the item icons of the open tab. OnSubmit sends the selection to the
 * server, copies the new points and ranks into the player's current harvest info, and shows the
 * result screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator;

namespace Melvator.UI.Large
{
    public class HarvestSubmitUI : UIBase
    {
        public GameObject EventImage;
        
        public UILabel LabelEventDate;
        public UILabel LabelEP;

        public UILabel LabelRankGroup;
        public UILabel LabelRankWorld;

        public UISprite FacilityIcon1;
        public UISprite FacilityIcon2;
        public UISprite FacilityIcon3;
        public UILabel LabelFacility1;
        public UILabel LabelFacility2;
        public UILabel LabelFacility3;

        public UILabel LabelEPTotal;
        public UILabel LabelEPBonus;

        public UIGrid Grid;
        public List<HarvestSubmitItemSlot> ItemSlot;

        public UIGrid GridSelected;
        public List<HarvestSubmitItemSlot> ItemSlotSelectedList;
        public GameObject ItemSlotSelected;
        public GameObject ContainerNoSelected;

        public GameObject BtnSubmit;
        public GameObject BtnSubmitDisabled;

        public UIScrollView ScrollVIew;
        
        private EventInfo       eventGeneralInfo;
        private HarvestSettingData eventData;

        private List<ItemData> facilityItem1;
        private List<ItemData> facilityItem2;
        private List<ItemData> facilityItem3;

        /// <summary>
        /// Chosen items and their counts, keyed by DataId; each id appears at most once, and an
        /// entry whose count drops to zero or below is removed.
        /// </summary>
        private List<DataInfo> selectedItems = new List<DataInfo>();

        /// <summary>
        /// Basic points of the current selection, kept so the detail popup can show them alongside
        /// the bonus infos.
        /// </summary>
        private int EPBasic = 0 ;
        private BonusInfo boostDecoInfo = null;
        private BonusInfo submitInfo = null;
        
        private string currentTabName = string.Empty;

        /// <summary>
        /// Items that unlock this many levels or more above the player's level are hidden unless
        /// the player already owns some.
        /// </summary>
        private readonly int levelCap = 3;

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        private void Start()
        {
            eventGeneralInfo = User.Instance.HarvestInfo;
            eventData = EventConstData.Instance.HarvestSetting[eventGeneralInfo.Number];

            // Submitting is possible only in the main phase; in any other state the screen closes
            // before anything is drawn.
            if (eventGeneralInfo.State != EventState.Main)
            {
                Close();
                return;
            }

            Melvator.Util.Profile.SetImageByMapping(this, EventImage, KeyCombineHelper.GetKeyHarvestBannerTop(eventGeneralInfo.Number.ToString()), null);
            
            // Start and end dates are parsed, converted to local time and shown as month-day plus
            // 24-hour time, joined by a tilde.
            DateTime dt1 = DateTime.Parse(eventData.StartDate).ToLocalTime();
            string time1 = string.Format("{0} {1}", L.Format("Time.MonthDay", dt1.Month, dt1.Day), dt1.ToString("HH:mm"));
            DateTime dt2 = DateTime.Parse(eventData.EndDate).ToLocalTime();
            string time2 = string.Format("{0} {1}", L.Format("Time.MonthDay", dt2.Month, dt2.Day), dt2.ToString("HH:mm"));
            LabelEventDate.text = string.Format("{0} ~ {1}", time1, time2);

            HarvestInfo harvestInfo = User.Instance.CurrentHarvest;
            LabelRankWorld.text = HarvestInfoUI.SetRankLabel(harvestInfo.WorldRankShowType, harvestInfo.RankWorld, harvestInfo.WorldRankPercent);
            LabelRankGroup.text = HarvestInfoUI.SetRankLabel(harvestInfo.GroupRankShowType, harvestInfo.RankGroup, -1);
            LabelEP.text = StringHelper.Numbering(harvestInfo.EP);
            
            JsonStore<ItemData> allItems = ConstData.Instance.Item;
            // Each facility's items are those whose FacilityId matches, ordered by unlock level.
            facilityItem1 = Sort(allItems.FindAll(x => eventData.FacilityId1.Equals(x.FacilityId)));
            facilityItem2 = Sort(allItems.FindAll(x => eventData.FacilityId2.Equals(x.FacilityId)));
            facilityItem3 = Sort(allItems.FindAll(x => eventData.FacilityId3.Equals(x.FacilityId)));

            // facility icon and name
            UIHelper.SetFacilityIcon(FacilityIcon1, eventData.FacilityId1, 0.5f);
            UIHelper.SetFacilityIcon(FacilityIcon2, eventData.FacilityId2, 0.5f);
            UIHelper.SetFacilityIcon(FacilityIcon3, eventData.FacilityId3, 0.5f);
            LabelFacility1.text = L.Facility(eventData.FacilityId1);
            LabelFacility2.text = L.Facility(eventData.FacilityId2);
            LabelFacility3.text = L.Facility(eventData.FacilityId3);
            
            // The first facility tab is shown on open, and ArrangeItems sets up the empty
            // selection state and the disabled submit button.
            currentTabName = "Facility1";
            UpdateItemIcon(ref facilityItem1);
            ArrangeItems();
        }

        public void OnToggleTab(GameObject go)
        {
            // UIToggle reports a tab turning off as well as on; the icons are redrawn only when a
            // tab turns on and differs from the current one.
            UIToggle toggle = go.GetComponent<UIToggle>();
            if (!toggle.value || currentTabName.Equals(go.name))
            {
                return;
            }

            currentTabName = go.name;

            switch (currentTabName)
            {
                case "Facility1":
                    UpdateItemIcon(ref facilityItem1);
                    break;

                case "Facility2":
                    UpdateItemIcon(ref facilityItem2);
                    break;

                case "Facility3":
                    UpdateItemIcon(ref facilityItem3);
                    break;
            }
        }

        private List<ItemData> Sort(List<ItemData> data)
        {
            // Sorts in place and returns the same list; List.Sort is not stable, so items with
            // equal unlock levels have no fixed order.
            data.Sort((x, y) =>
            {
                if (x.UnlockLevel > y.UnlockLevel)
                {
                    return 1;       
                }
                else if (x.UnlockLevel < y.UnlockLevel)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
            return data;
        }

        private void UpdateItemIcon(ref List<ItemData> itemData)
        {
            for (int i = 0; i < ItemSlot.Count; i++)
            {
                // Slot i shows item i of the list; for example, with levelCap 3 and player level
                // 10, an item unlocking at 13 is hidden unless owned, while one unlocking at 12 is
                // shown.
                if (i >= itemData.Count
                    || (itemData[i].UnlockLevel - Farm.User.Instance.Info.Level >= levelCap && User.Instance.GetItemCount(itemData[i].Id) <= 0))
                {
                    ItemSlot[i].gameObject.SetActive(false);
                }
                else
                {
                    ItemSlot[i].SetSlot(this, itemData[i], IsSelected(itemData[i].Id));
                    // Items the player has none of stay visible but are dimmed to 0.4 alpha.
                    ItemSlot[i].Item.alpha = User.Instance.GetItemCount(itemData[i].Id) > 0 ? 1f : 0.4f;
                }
            }

            StartCoroutine(UpdateItemIconCoroutine());
        }

        /// <summary>
        /// Waits one frame so the slot changes settle before the grid is laid out and the scroll
        /// view reset.
        /// </summary>
        private IEnumerator UpdateItemIconCoroutine()
        {
            yield return null;
            Grid.Reposition();
            if (ScrollVIew != null)
            {
                ScrollVIew.ResetPosition();
            }
        }

        private bool IsSelected(string itemId)
        {
            foreach (DataInfo id in selectedItems)
            {
                if (id.DataId.Equals(itemId))
                {
                    return true;
                }
            }
            return false;
        }

        public void ArrangeItems()
        {
            ContainerNoSelected.SetActive(selectedItems.Count <= 0);
            // Both bonus infos are cleared before GetEP fills them through its out parameters for
            // the current selection.
            boostDecoInfo = submitInfo = null;
            List<EPInfo> ep = Melvator.Util.Event.GetEP(User.Instance.Context, selectedItems, eventGeneralInfo.Number, out submitInfo, out boostDecoInfo);

            EPBasic = 0;
            int epSubmit = 0;
            int epBoostDeco = 0;

            // The pool of selected-item slots only grows: new slots are created when GetEP returns
            // more entries than there are slots, and surplus slots are hidden, never destroyed.
            int addIndex = ep.Count - ItemSlotSelectedList.Count;
            if (addIndex > 0)
            {
                for (int i = 0; i < addIndex; i++)
                {
                    GameObject slot = NGUITools.AddChild(GridSelected.gameObject, ItemSlotSelected);
                    HarvestSubmitItemSlot invenSlot = slot.GetComponent<HarvestSubmitItemSlot>();
                    if (null == invenSlot)
                    {
                        continue;
                    }

                    ItemSlotSelectedList.Add(invenSlot);
                }
            }

            for (int i = 0; i < ItemSlotSelectedList.Count; i++)
            {
                if (i >= ep.Count)
                {
                    ItemSlotSelectedList[i].gameObject.SetActive(false);
                }
                else
                {
                    ItemSlotSelectedList[i].SetSlotSelected(this, ep[i].DataId, ep[i].Count);
                    // Totals are summed only over the shown entries; for example, basic 100,
                    // submit bonus 20 and decoration bonus 10 show a total of 130 and a bonus
                    // label of "(+ 30)".
                    EPBasic += ep[i].EPBasic;
                    epSubmit += ep[i].EPSubmit;
                    epBoostDeco += ep[i].EPBoostDeco;
                }
            }

            LabelEPTotal.text = (EPBasic + epSubmit + epBoostDeco).ToString();
            int addEP = epSubmit + epBoostDeco;
            LabelEPBonus.gameObject.SetActive(addEP > 0);
            if (addEP > 0)
            {
                LabelEPBonus.text = string.Format("(+ {0})", addEP);
            }
            
            StartCoroutine(ArrangeItemsCoroutine());

            // Submit is enabled only when at least one item is selected.
            bool isOn = selectedItems.Count > 0;
            BtnSubmit.SetActive(isOn);
            BtnSubmitDisabled.SetActive(!isOn);
        }

        /// <summary>
        /// Lays out the selected grid, then one frame later redraws the open tab's icons so each
        /// slot's selected state matches selectedItems.
        /// </summary>
        private IEnumerator ArrangeItemsCoroutine()
        {
            GridSelected.Reposition();
            yield return null;
            switch (currentTabName)
            {
                case "Facility1":
                    UpdateItemIcon(ref facilityItem1);
                    break;

                case "Facility2":
                    UpdateItemIcon(ref facilityItem2);
                    break;

                case "Facility3":
                    UpdateItemIcon(ref facilityItem3);
                    break;
            }
        }

        /// <summary>
        /// Sets the count for itemId: an existing entry gets resultCount and is dropped if that is
        /// zero or less, and a missing entry is added only for a positive count, so setting an
        /// unselected item to 0 changes nothing. Nothing is redrawn here; callers follow with
        /// ArrangeItems.
        /// </summary>
        public void SetNewlyArrangedItems(string itemId, int resultCount)
        {
            int index = -1;
            for (int i = 0; i < selectedItems.Count; i++)
            {
                if (selectedItems[i].DataId.Equals(itemId))
                {
                    selectedItems[i].Count = resultCount;
                    index = i;
                    break;
                }
            }

            if (index == -1 && resultCount > 0)
            {
                selectedItems.Add(new DataInfo { DataId = itemId, Count = resultCount });
            }
            else if (index != -1 && selectedItems[index].Count <= 0)
            {          
                selectedItems.RemoveAt(index);
            }
        }

        public void OnShowEPDetail()
        {
            HarvestSubmitDetailUI ui = UIManager.Instance.Open<HarvestSubmitDetailUI>();
            if (ui != null)
            {
                // Shows the figures from the last ArrangeItems call.
                ui.ShowInfo(EPBasic, submitInfo, boostDecoInfo);
            }
        }

        public void OnSelectSubmitItems(string itemId)
        {
            DataInfo info = GetSelectedItemInfo(itemId);
            // The popup starts from the current selected count, or from 0 for an item not yet
            // chosen.
            int count = (info == null) ? 0 : info.Count;

            HarvestSubmitSelectUI ui = UIManager.Instance.Open<HarvestSubmitSelectUI>();
            if (ui != null)
            {
                ui.Show(SubmitSelectCallback, itemId, count);
            }
        }

        private void SubmitSelectCallback(string itemId, int count)
        {
            SetNewlyArrangedItems(itemId, count);
            ArrangeItems();
        }

        private DataInfo GetSelectedItemInfo(string itemId)
        {
            foreach (DataInfo info in selectedItems)
            {
                if (info.DataId.Equals(itemId))
                {
                    return info;
                }
            }
            return null;
        }

        public void OnSubmit()
        {
            if (null == selectedItems || selectedItems.Count == 0)
            {
                return;
            }

            StartCoroutine(OnSubmitCoroutine());
        }

        private IEnumerator OnSubmitCoroutine()
        {
            // The indicator is hidden in both the success callback and the failure callback.
            UIManager.Instance.ShowIndicator();

            User user = User.Instance;
            HarvestSubmit action = new HarvestSubmit(user.Context, eventGeneralInfo, selectedItems, GameSettings.Locale);
            ActionHelper<ResponseEventHarvestSubmit> helper = new ActionHelper<ResponseEventHarvestSubmit>(action, false, false);
            yield return helper.StartCoroutine(response =>
            {
                // Gift box entries from the response are merged by key, overwriting existing ones;
                // the dictionary is created if the player has none yet.
                if (response.UpdateGiftBox != null)
                {
                    if (user.GiftBoxList == null)
                    {
                        user.GiftBoxList = new Dictionary<long, GiftInfo>();
                    }
                    foreach (KeyValuePair<long, GiftInfo> pair in response.UpdateGiftBox)
                    {
                        user.GiftBoxList[pair.Key] = pair.Value;
                    }
                }

                UIManager.Instance.HideIndicator();

                // The response's points, ranks, submit count and display types are copied into
                // CurrentHarvest, which the submit and last-result screens read when they display
                // rank and points.
                user.CurrentHarvest.EP = response.EP;
                user.CurrentHarvest.RankGroup = response.GroupRank;
                user.CurrentHarvest.RankWorld = response.WorldRank;
                user.CurrentHarvest.SubmitItemCount = response.SubmitItemCount;
                user.CurrentHarvest.WorldRankPercent = response.WorldRankPercent;
                user.CurrentHarvest.WorldRankShowType = response.WorldRankShowType;
                user.CurrentHarvest.GroupRankShowType = response.GroupRankShowType;

                HarvestSubmitResultUI ui = UIManager.Instance.Open<HarvestSubmitResultUI>();
                if (ui != null)
                {
                    ui.SetInfo(ref response);    
                }
                
                SoundManager.Instance.PlaySound("jingle003_ev_complete_lv.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);

                // The result screen is opened before this one closes.
                Close();

                return true;
                
            }, response =>
            {
                UIManager.Instance.HideIndicator();

                // ExceedTimeLimit
                if (response.Result == ResultType.ExceedTimeLimit)
                {
                    AlertUI ui = UIManager.Instance.Open<AlertUI>();
                    if (ui != null)
                    {
                        ui.Show(L.Get("ResultType.ExceedTimeLimit.Text", true));
                    }

                    Close();
                    return true;
                }

                return false;
            }, false);
        }
    }
}
