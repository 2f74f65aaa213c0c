/*
 * Builds a gift-sending screen for the farm being visited. On start it gathers the stored
 * decorations the player may present and the warehouse items they hold into per-tab lists keyed by
 * tab name, and feeds the current list to a recycling scroll list through SetSlot. Clicking a slot
 * fills one shared GiftInfo with the chosen id and a count of one, and the hold-to-repeat plus and
 * minus buttons then adjust that count. Sending checks the daily limit and, for items, a last-use
 * warning, then posts GiftInfo with the typed message and closes on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class GiftSendUI : UIBase
    {
	#region INSPECTOR

        /// <summary>
        /// Recycling list that calls SetSlot for every row it shows.
        /// </summary>
        public ScrollList list;
        /// <summary>
        /// Re-read from the list's children after Init and after every tab change; OnSlotClick
        /// scans it to clear the previous highlight.
        /// </summary>
        public DataInfoSlot[] DataInfoSlotList;
        public UILabel InputLabel;
        public UIInput InputChat;
        public UILabel LabelChatLength;
        public GameObject ContainerSelected;
        public UIButton BtnMinus;
        public UIButton BtnPlus;
        public UISprite IconSelected;
        public UILabel LabelCountSelected;
        public UILabel LabelSendCount;
        public UILabel LabelNoDecoration;
        public GameObject LabelSelectItemText;
        public GameObject slotPrefab;
        public GameObject BtnSend;
        public GameObject BtnNoSend;

	#endregion

	#region MEMBER

        /// <summary>
        /// Tab key for the decoration list; the other tabs are keyed by their warehouse ids.
        /// </summary>
        private const string DECO = "Deco";
        private const string MELVATOR_HOUSE = "MelvatorHouse";
        private const string STORAGE = "Storage";
        private const int GiftMax = 3;
        private const int chatMaxLength = 50;

        /// <summary>
        /// Number of stored, giftable decorations per facility data id. It is built once and later
        /// serves as the quantity ceiling for decorations.
        /// </summary>
        private Dictionary<string, int> decoCountDatas;
        /// <summary>
        /// Per-tab lists keyed by the tab button's GameObject name, so OnTabClick can look a list
        /// up directly.
        /// </summary>
        private Dictionary<string, List<GiftDataInfo>> totalItemGiftData;
        private List<GiftDataInfo> currentItemGiftDataList;
        /// <summary>
        /// Filled by CheckWillRemain with the id that would run out, then passed to both last-use
        /// prompts.
        /// </summary>
        private string vegetableIdNoRemain;
        /// <summary>
        /// False until the first last-use prompt is accepted, which makes SendGiftOnLastUse need
        /// two confirmations.
        /// </summary>
        private bool isShownLastVegetableMsg;
        /// <summary>
        /// True while a quantity button is held; releasing clears it, which ends the repeat loop.
        /// </summary>
        private bool isChangingValue = false;
        /// <summary>
        /// The one gift being built. Sender name and id are set in Start, selection and count come
        /// from the slot and quantity buttons, and message and timestamp are set just before
        /// sending. GiftData is null while nothing is selected.
        /// </summary>
        private GiftInfo giftInfo;
        private UILabel labelSelectItem;

	#endregion
	
	#region METHOD

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        private void Start()
        {
            this.giftInfo = new GiftInfo();
            this.giftInfo.Name = (string)User.Instance.Info.Name;
            this.giftInfo.Uid = User.Instance.UserId;
            this.giftInfo.GiftData = null;
            this.OnTextInit();

            // The dictionary must exist before the Init calls, because each of them adds its list
            // to it.
            this.totalItemGiftData = new Dictionary<string, List<GiftDataInfo>>();
            InitDecoData();
            InitItemCountData(Define.MelvatorHouseId);
            InitItemCountData(Define.StorageId);

            // The house tab is shown first; because its key is indexed directly, that warehouse
            // must exist in ConstData.Warehouse.
            this.currentItemGiftDataList = totalItemGiftData[Define.MelvatorHouseId];

            list.Init(this.currentItemGiftDataList.Count, SetSlot);
            this.SetNoDecorationLabelActive();

            this.ContainerSelected.SetActive(false);

            // Sending stays disabled until a slot is selected.
            SetBtnSendEnable(false);

            if(null != LabelSelectItemText)
            {
                this.labelSelectItem = LabelSelectItemText.GetComponent<UILabel>();
            }

            // Captures the slot components the list created, so OnSlotClick can clear highlights
            // among them.
            this.DataInfoSlotList = list.GetComponentsInChildren<DataInfoSlot>();

            if(null == this.DataInfoSlotList)
            {
                Close();
            }
        }

        private void SetNoDecorationLabelActive()
        {
            this.LabelNoDecoration.gameObject.SetActive((this.currentItemGiftDataList.Count == 0));
        }

        /// <summary>
        /// Builds the item list for one warehouse, or returns false and adds no tab list when the
        /// warehouse id is unknown. An item is kept only if its data exists, its EnablePresent is
        /// not 1, the player holds at least one, it is not a jewel (unless its id starts with the
        /// prefix checked below), and the warehouse can hold its type. Count is the total the
        /// player owns.
        /// </summary>
        private bool InitItemCountData(string warehouseId)
        {
            if(false == ConstData.Instance.Warehouse.ContainsKey(warehouseId))
            {
                return false;
            }

            List<GiftDataInfo> giftDataList = new List<GiftDataInfo>();
            totalItemGiftData.Add(warehouseId, giftDataList);
        
            WarehouseData warehouseData = ConstData.Instance.Warehouse[warehouseId];

            foreach(var itemData in ConstData.Instance.Item)
            {
                if(null == itemData.Value || 1 == itemData.Value.EnablePresent)
                {
                    continue;
                }

                int itemCount = User.Instance.GetItemCount(itemData.Key);

                if(0 >= itemCount)
                {
                    continue;
                }

                if(ItemType.Jewel == itemData.Value.Type && false == itemData.Key.StartsWith("20601"))
                {
                    continue;
                }

                if(true == warehouseData.ContainableItemTypes.Contains(itemData.Value.Type))
                {
                    GiftDataInfo giftData = new GiftDataInfo()
                    {
                        ItemGiftType = itemData.Value.GiftType,
                        ObjectType = ObjectType.Item,
                        DataId = itemData.Key,
                        Count = itemCount
                    };

                    giftDataList.Add(giftData);
                }
            }

            return true;
        }

        /// <summary>
        /// Always adds the Deco tab list, even when it is empty, so the Deco tab's key is always
        /// present. Stored facilities of type Deco with EnablePresent 1 are counted per data id:
        /// three stored copies of one decoration become a single entry with Count 3. Returns false
        /// when none qualify.
        /// </summary>
        private bool InitDecoData()
        {
            List<GiftDataInfo> giftDataList = new List<GiftDataInfo>();
            totalItemGiftData.Add(DECO, giftDataList);

            // Counting happens only on the first call; later calls reuse the earlier counts.
            if(null == this.decoCountDatas)
            {
                this.decoCountDatas = new Dictionary<string, int>();

                FacilityData data = null;

                foreach(var facility in User.Instance.Facility)
                {
                    if(false == ConstData.Instance.Facility.TryGetValue(facility.Value.DataId, out data))
                    {
                        continue;
                    }
                        
                    if(FacilityType.Deco != data.Type)
                    {
                        continue;
                    }
                        
                    if(false == facility.Value.IsStored)
                    {
                        continue;
                    }

                    if(1 != data.EnablePresent)
                    {
                        continue;
                    }

                    string key = facility.Value.DataId;

                    if(true == this.decoCountDatas.ContainsKey(key))
                    {
                        this.decoCountDatas[key]++;
                    }
                    else
                    {
                        this.decoCountDatas.Add(key, 1);
                    }
                }
            }

            if(0 == this.decoCountDatas.Count)
            {
                return false;
            }

            foreach(KeyValuePair<string, int> decoData in this.decoCountDatas)
            {
                string decoId = decoData.Key;
                // Every key here came from a successful TryGetValue above, so this lookup finds
                // it.
                FacilityData facilityData = ConstData.Instance.Facility[decoId];

                GiftDataInfo giftData = new GiftDataInfo()
                {
                    ItemGiftType = facilityData.GiftType,
                    ObjectType = ObjectType.Facility,
                    DataId = decoId,
                    Count = decoData.Value
                };
                
                giftDataList.Add(giftData);
            }

            return true;
        }

	#endregion
	
	#region DELEGATE

        // 리스트에서 아이템 위치가 변할 때 호출
        private void SetSlot(ScrollListItem item, int index)
        {
            DataInfoSlot dataInfoSlot = item.GetComponent<DataInfoSlot>();
            UILabel labelGiftCount = item.GetComponentInChildren<UILabel>();

            GiftDataInfo giftData = this.currentItemGiftDataList[index];


            dataInfoSlot.SlotIdx = index;
            // A recycled row is highlighted only when it holds the currently chosen id, so the
            // selection follows the data as rows scroll.
            dataInfoSlot.Selected = ((null != this.giftInfo.GiftData) && (giftData.DataId == this.giftInfo.GiftData.DataId));
            dataInfoSlot.ItemGiftType = giftData.ItemGiftType;
            // ObjectType must be set before DataId, because the DataId setter switches on it to
            // pick the item or decoration icon.
            dataInfoSlot.ObjectType = giftData.ObjectType;
            dataInfoSlot.DataId = giftData.DataId;
            // Stars appear only for facilities with known data; everything else gets rank 0, which
            // shows no stars.
            if( ObjectType.Facility == giftData.ObjectType )
            {
                FacilityData data = null;
                if(true == ConstData.Instance.Facility.TryGetValue(giftData.DataId, out data))
                {
                    dataInfoSlot.DecoRank = (int)data.Rank;
                }
                else
                {
                    dataInfoSlot.DecoRank = 0;
                }
            }
            else
            {
                dataInfoSlot.DecoRank = 0;
            }
            
            // Shows the total held, not the amount to send.
            labelGiftCount.text = string.Format("{0}", giftData.Count);
        }

        public void OnTabClick(GameObject tabBtn)
        {
            // The clicked tab's GameObject name must equal a key of totalItemGiftData: "Deco" or a
            // warehouse id that was loaded.
            string tabTextmsg = tabBtn.name;
            this.currentItemGiftDataList = totalItemGiftData[tabTextmsg];

            this.SetNoDecorationLabelActive();

            // UpdateData re-binds the visible rows through SetSlot, after which the slot array is
            // re-read.
            list.UpdateData(this.currentItemGiftDataList.Count);
            this.DataInfoSlotList = list.GetComponentsInChildren<DataInfoSlot>();

            if(null == this.DataInfoSlotList)
            {
                Close();
            }
        }

        public void OnSlotClick(DataInfoSlot slot)
        {
            if(0 > slot.SlotIdx || slot.SlotIdx > this.currentItemGiftDataList.Count)
            {
                return;
            }

            // Clicking the selected slot deselects it, clears the gift and disables sending.
            if(true == slot.Selected)
            {
                this.ContainerSelected.SetActive(false);
                this.LabelSelectItemText.SetActive(true);
                this.giftInfo.GiftData = null;
                slot.Selected = false;
                this.SetBtnSendEnable(false);
                if(null != this.labelSelectItem)
                {
                    this.labelSelectItem.text = L.Get("GiftSend.SelectItem");
                }
            }
            else
            {
                // Finds the visible slot holding the previous choice and removes its highlight.
                string prevCellDataId = (null == this.giftInfo.GiftData) ? string.Empty : this.giftInfo.GiftData.DataId;

                for(int i = 0; i < this.DataInfoSlotList.Length; i++)
                {
                    if((null != this.DataInfoSlotList[i]) && (true == this.DataInfoSlotList[i].DataId.Equals(prevCellDataId)))
                    {
                        this.DataInfoSlotList[i].Selected = false;
                        break;
                    }
                }

                if( ObjectType.Facility == slot.ObjectType )
                {    
                    FacilityData data = null;
                    if(true == ConstData.Instance.Facility.TryGetValue(slot.DataId, out data) )
                    {
                        // Decorations with a rank above 4 cannot be chosen; the selection is
                        // cleared and an explanatory label is shown instead.
                        if( 4 < (int)data.Rank )
                        {
                            this.ContainerSelected.SetActive(false);
                            this.LabelSelectItemText.SetActive(true);
                            this.giftInfo.GiftData = null;
                            slot.Selected = false;
                            this.SetBtnSendEnable(false);
                            if(null != this.labelSelectItem)
                            {
                                this.labelSelectItem.text = L.Get("Label.GiftDecoRankInfo");
                            }
                            return;
                        }
                    }
                }

                this.ContainerSelected.SetActive(true);
                this.LabelSelectItemText.SetActive(false);
                // A new selection always starts at a count of one.
                this.giftInfo.GiftData = null;
                this.giftInfo.GiftData = new GiftDataInfo()
                {
                    ItemGiftType = slot.ItemGiftType,
                    ObjectType = slot.ObjectType,
                    DataId = slot.DataId,
                    Count = 1
                };

                if( ObjectType.Facility == slot.ObjectType )
                {    
                    UIHelper.SetDecoIcon(this.IconSelected, slot.DataId, 1f, false);
                }
                else if(ObjectType.Item == slot.ObjectType)
                {
                    UIHelper.SetItemIcon(this.IconSelected, slot.DataId, 1f, false);
                }

                // Owned count for the plus button: stored copies for decorations, held count for
                // items. With only one owned, plus stays disabled because 1 < 1 is false.
                int ownCount = 0;
                if( ObjectType.Facility == slot.ObjectType )
                {    
                    ownCount = User.Instance.GetFacilityStoreCount(slot.DataId);
                }
                else
                {
                    ownCount = User.Instance.GetItemCount(slot.DataId);
                }

                this.LabelCountSelected.text = "x1";
                slot.Selected = true;
                this.BtnPlus.isEnabled = (this.giftInfo.GiftData.Count < ownCount);
                // Minus is off at the minimum of one.
                this.BtnMinus.isEnabled = false;

                this.SetBtnSendEnable(true);
            }
        }

        public void SetBtnSendEnable(bool enable)
        {
            this.BtnSend.SetActive(enable);
            this.BtnNoSend.SetActive(!enable);
        }


        /// <summary>
        /// Refuses when today's sends already reach the GiftSendMaxCountPerDay setting, parsed as
        /// an int, and shows that limit. For an item whose CheckWillRemain check fails, the send
        /// goes through the last-use prompts; everything else starts SendGift at once.
        /// </summary>
        public void OnSendBtnClick()
        {
            string GiftSendMaxCountPerDay = SettingData.GetSettingValue("GiftSendMaxCountPerDay");

            if(User.Instance.GiftSendCountOnToday >= int.Parse(GiftSendMaxCountPerDay))
            {
                CommonUI.Show(L.Get("Title.GiftSend.Max"), L.Format("Text.GiftSend.Max", new object[]{GiftSendMaxCountPerDay}) );
                return;
            }

            GiftDataInfo giftDataInfo = this.giftInfo.GiftData;

            if(ObjectType.Item == giftDataInfo.ObjectType)
            {
                this.vegetableIdNoRemain = string.Empty;
                
                if(false == User.Instance.CheckWillRemain(giftDataInfo.DataId, giftDataInfo.Count, true, out this.vegetableIdNoRemain))
                {
                    // Reset so each prompt chain needs both confirmations again.
                    this.isShownLastVegetableMsg = false;
                    CommonHelper.ShowLastUse(this.vegetableIdNoRemain, new EventDelegate(SendGiftOnLastUse));
                    return;
                }
            }

            StartCoroutine(this.SendGift());
        }

        /// <summary>
        /// Serves as the callback of both prompts. The first call shows the confirmed-use prompt
        /// with itself as callback, and the second call sends, so a send after a last-use warning
        /// takes two accepts.
        /// </summary>
        private void SendGiftOnLastUse()
        {
            if(false == isShownLastVegetableMsg)
            {
                isShownLastVegetableMsg = true;
                CommonHelper.ShowLastUseConfirmed(this.vegetableIdNoRemain, new EventDelegate(SendGiftOnLastUse));
                return;
            }

            StartCoroutine(SendGift());
        }

        /// <summary>
        /// Does nothing if no gift is chosen. Otherwise it shows the busy indicator, stamps the
        /// current time, uses the typed message (or the default text when the field is empty) and
        /// posts the gift to the visited farm's user through ActionHelper.
        /// </summary>
        private IEnumerator SendGift()
        {
            if(null == this.giftInfo || null == this.giftInfo.GiftData)
            {
                yield break;
            }
			
			UIManager.Instance.ShowIndicator();

            this.giftInfo.CreatedAt = Timer.GetTimestamp();

            if(false == string.IsNullOrEmpty(InputChat.value))
            {
                this.giftInfo.Message = InputChat.value;
            }
            else
            {
                this.giftInfo.Message = L.Get("Msg.GiftSendDefault");
            }

            ActionHelper<ResponseGiftSend> helper = new ActionHelper<ResponseGiftSend>(
                new Melvator.GameAction.GiftBox.GiftBoxSendAction(User.Instance.Context, this.giftInfo, User.Instance.CurrentFarmUser.UserId) { GameObject = this.gameObject });
            
            // On success, only decorations are deducted locally, via SpendDeco. The daily count is
            // taken from the response, then a success alert opens and the screen closes.
            yield return helper.StartCoroutine( 
                (response) => {
                
					UIManager.Instance.HideIndicator();

                    GiftDataInfo giftData = this.giftInfo.GiftData;
                    switch(giftData.ObjectType)
                    {
                    case ObjectType.Facility:
                        User.Instance.SpendDeco(giftData.DataId, giftData.Count);
                        break;
                    }
                Melvator.Analytics.Logger.Social.GiftSend( User.Instance.VisitingUserId, giftData.DataId );

                    User.Instance.GiftSendCountOnToday = response.GiftSendCountOnToday;

                    var alert = UIManager.Instance.Open<AlertUI>();
                    if(null != alert)
                    {
                        alert.Show(L.Get("Alert.SendGiftSuccess"));
                    }

                    this.Close();
                    return true;

                },
                (response) => {
                    UIManager.Instance.HideIndicator();

                    // On failure the indicator is hidden. Only ExceedCountLimit shows the limit
                    // dialog and returns true; every other result returns false.
                    if(ResultType.ExceedCountLimit == response.Result)
                    {
                        string GiftSendMaxCountPerDay = SettingData.GetSettingValue("GiftSendMaxCountPerDay");
                        CommonUI.Show(L.Get("Title.GiftSend.Max"), L.Format("Text.GiftSend.Max", new object[]{GiftSendMaxCountPerDay}) );
                        return true;
                    }

                    return false;
                });
        }

        /// <summary>
        /// Bound to button release; clearing the flag stops ChangeValueRoutine at its current wait.
        /// </summary>
        public void OnChangeValueRelease()
        {
            this.isChangingValue = false;
        }

        /// <summary>
        /// Presses are ignored while a repeat is running, so two held buttons cannot both step the
        /// count.
        /// </summary>
        public void OnChangeValuePress(GameObject btnObj)
        {
            if(false == this.isChangingValue)
            {
                StartCoroutine(this.ChangeValueRoutine(btnObj));
            }
        }

        /// <summary>
        /// Steps the count once, waits, and repeats while the button stays held and enabled,
        /// halving the wait each time (0.5 s, 0.25 s, 0.125 s and so on) so that holding speeds up.
        /// The ceiling is the smaller of 10 and the owned count; reaching it disables the button,
        /// which ends the loop.
        /// </summary>
        private IEnumerator ChangeValueRoutine(GameObject btnObj)
        {
            this.isChangingValue = true;

            if(null == this.giftInfo || null == this.giftInfo.GiftData)
            {
                this.isChangingValue = false;
                yield break;
            }

            int ownedCount = 0;
            if( ObjectType.Facility == this.giftInfo.GiftData.ObjectType )
            {
                // The decoration ceiling comes from the counts gathered at start, not from a fresh
                // query.
                ownedCount = this.decoCountDatas[this.giftInfo.GiftData.DataId];
            }
            else
            {
                ownedCount = User.Instance.GetItemCount(this.giftInfo.GiftData.DataId);
            }

            // Example: owning 3 gives a maximum of 3, so holding plus from 1 goes to 2, then 3,
            // and then plus turns off.
            int maxCount = Mathf.Min(10, ownedCount);

            UIButton btn = btnObj.GetComponent<UIButton>();

            float minInterval = 0.0001f;
            float interval = 0.5f;

            while(true == this.isChangingValue && true == btn.isEnabled)
            {
                this.ChangeValue(btnObj, maxCount);

                float waitTime = Mathf.Max(interval, minInterval);

                // Waits at least waitTime across frames, but leaves early when the button is
                // released.
                for(float time = 0; true == this.isChangingValue && time <= waitTime; time += Time.deltaTime)
                {
                    yield return null;
                }

                if(interval > minInterval)
                {
                    interval /= 2;
                }
            }

            this.isChangingValue = false;
        }

        private void ChangeValue(GameObject btnObj, int maxCount)
        {
            // Direction comes from the button's GameObject name: any name containing "Minus"
            // decreases the count, and anything else increases it.
            int valueDiff = btnObj.name.Contains("Minus") ? -1 : 1;

            this.giftInfo.GiftData.Count += valueDiff;

            this.LabelCountSelected.text = string.Format("x{0}", this.giftInfo.GiftData.Count);
            // Plus is enabled below the ceiling and minus above one, which keeps button changes
            // within 1..maxCount.
            BtnPlus.isEnabled = this.giftInfo.GiftData.Count < maxCount;
            BtnMinus.isEnabled = this.giftInfo.GiftData.Count > 1;
        }

        /// <summary>
        /// Fills the message with the default text and refreshes the length label and the daily
        /// send label.
        /// </summary>
        public void OnTextInit()
        {
            this.InputChat.value = L.Get("Msg.GiftSendDefault");
            this.InputLabel.text = L.Get("Msg.GiftSendDefault");

            this.OnChatChange();
            this.SendCountTextUpdate();

        }
        public void OnChatChange()
        {
            // Strips newlines and emoji on every change, then shows the length against
            // chatMaxLength, for example "12/50".
            this.InputChat.value = InputChat.value.Replace("\n", string.Empty);
            this.InputChat.value = StringHelper.RemoveEmoji(this.InputChat.value);
            this.LabelChatLength.text = string.Format("{0}/{1}", this.InputChat.value.Length, chatMaxLength);
        }

        /// <summary>
        /// Puts the default message back when the field was left empty.
        /// </summary>
        public void OnText()
        {
            if(0 < InputChat.value.Length)
                return;

            this.InputChat.value = L.Get("Msg.GiftSendDefault");
            this.InputLabel.text = L.Get("Msg.GiftSendDefault");
            OnChatChange();
        }

        public void SendCountTextUpdate()
        {
            // The label is optional and skipped when not assigned.
            if(this.LabelSendCount == null)
                return;

            string GiftSendMaxCountPerDay = SettingData.GetSettingValue("GiftSendMaxCountPerDay");
            // Formatted with today's send count and the configured daily maximum.
            this.LabelSendCount.text = string.Format(L.Get("GiftSend.MaxCount"), User.Instance.GiftSendCountOnToday, GiftSendMaxCountPerDay);
        }
	#endregion
    }
}
