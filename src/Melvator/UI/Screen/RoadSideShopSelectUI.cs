/*
 * Drives the sale popup for one roadside shop slot. The player picks a warehouse tab and a stored
 * item, adjusts quantity and price with press-and-hold buttons, chooses free or paid advertising,
 * and submits the listing. Init must run first, so that Close and the sale request know the parent
 * shop and the slot index. All choices collect in one UserShopSlotData, and ChangeValue keeps its
 * quantity and price inside the item's limits while refreshing the buttons. EntryAsync checks the
 * same limits again, sends the sell action, then closes and hands the updated slot to the parent
 * shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Sound;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.GameAction.UserShop;
using Melvator.Action;
using Melvator.Response;
using Melvator.UnityUtils;
using Melvator.Tutorial;
using Melvator.UI.Large;

namespace Melvator.UI.Screen {
public class RoadSideShopSelectUI : UIBase
{
        public UILabel			        LabelTitle;

      
        
        public GameObject DefaultTab;

        public UISlider Slider;
        public UILabel LabelCapacity;

        public ScrollList List;
        public List<UIButton> Btns;

        public UILabel LabelAmount;
        public UISprite IconItem;
        public UILabel LabelAmountCount;
        public UILabel LabelPrice;
        public UILabel LabelPriceCount;
        public UILabel LabelAdvertise;
        public UILabel LabelAdRemainTime;
        public UILabel LabelAdCash;
        public UILabel LabelInstantComplete;
        public UISprite IconAdvertiseCheck;
        public GameObject BtnAdvertiseCash;
        public GameObject BtnAdvertise;
        public UIButton BtnEntry;
        public UILabel LabelBtnEntry;
        public UILabel labelSelectMsg;
        public GameObject amountContainer;
        public GameObject priceContainer;
        
        /// <summary>
        /// Same green for the entry label outline: alpha 255 when the button is enabled, 60 when it
        /// is disabled.
        /// </summary>
        private readonly Color Oncolor = new Color32(55, 130, 0, 255);
        private readonly Color Offcolor = new Color32(55, 130, 0, 60);
        
        private RoadSideShopUI ui;
        private int index;
        private UserShopSlotData data;
        private ItemData itemData;

        /// <summary>
        /// Last tab whose items were loaded; clicking the same tab again is ignored.
        /// </summary>
        private GameObject CurrentTab;
        public List<DataInfo> dataList;

        /// <summary>
        /// True while a change button is held; clearing it on release stops the repeat loop.
        /// </summary>
        private bool isChangingValue = false;
        /// <summary>
        /// Set after the first cash click shows the confirmation notice, so the next click spends
        /// cash.
        /// </summary>
        private bool isCashUsageAlerted = false;
        private string vegetableIdNoRemain;
        /// <summary>
        /// Tracks which of the two last-use confirmations has already been shown before entry goes
        /// ahead.
        /// </summary>
        private bool isShownLastVegetableMsg = false;
        /// <summary>
        /// Blocks repeated cash advertise clicks while a request is running; both response
        /// callbacks clear it.
        /// </summary>
        private bool advertiseByCashClickCheck = false;
        /// <summary>
        /// The countdown coroutine is started and stopped by this one name, so the two calls always
        /// match.
        /// </summary>
        private const string CoroutineUpdateAdvertiseRemainTime = "UpdateAdvertiseRemainTime";

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            // Clears this slot's touched state in the parent shop before closing, which needs Init
            // to have set ui.
            ui.SetSlotTouched(index, false);
            UIManager.Instance.Close(this);
        }

        public void Init(RoadSideShopUI ui, int index)
        {
            this.ui = ui;
            this.index = index;
        }

    // Use this for initialization
    IEnumerator Start ()
    {
        // The list starts with zero rows; rows arrive when a tab loads items through
        // UpdateItemList.
        List.Init(0, SetItemSlot);
        yield return null;
        
        DefaultTab.GetComponent<UIToggle>().value = true;

        // A fresh listing has no item, so the entry button starts disabled and the change buttons
        // stay off until an item is clicked.
        data = new UserShopSlotData();

		LabelTitle.text = L.Get("Title.Sale");
		LabelBtnEntry.text = L.Get("Btn.Entry");
		LabelAmount.text = L.Get("Amount");
		LabelPrice.text = L.Get("Price");

		if(null != labelSelectMsg)
			labelSelectMsg.gameObject.SetActive(true);
		if(null != amountContainer)
			amountContainer.SetActive(false);
		if(null != priceContainer)
			priceContainer.SetActive(false);

        foreach (UIButton btn in Btns)
        {
            btn.isEnabled = false;
        }

		IconItem.gameObject.SetActive(false);
		
        UpdateEntryButton();

        int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 300);
        // Free advertising is blocked when an ad was placed before and less than the limit has
        // passed since: with a limit of 300 and an ad placed 100 timestamp units ago, 200 remain.
        bool cannotAdvertise = User.Instance.Info.LastAdvertiseAt > 0 && Timer.GetTimestamp() - User.Instance.Info.LastAdvertiseAt < adTimeLimit;
		BtnAdvertise.SetActive(!cannotAdvertise);
		BtnAdvertiseCash.SetActive(cannotAdvertise);
        // Advertising is opted in by default whenever it is free.
        data.IsAdvertise = !cannotAdvertise;
        if (cannotAdvertise)
        {
            LabelAdvertise.text = L.Get("Label.FreeAdIn");
            // The countdown runs while the paid button is shown and swaps the free button back in
            // by itself.
            StartCoroutine(CoroutineUpdateAdvertiseRemainTime);
        }
        else
        {
            LabelAdvertise.text = L.Get("Label.FreeAd");
            LabelAdRemainTime.text = string.Empty;
        }
    }

    private IEnumerator UpdateAdvertiseRemainTime()
    {
        // Re-reads the last ad time on every pass, so a change made by the cash purchase is picked
        // up; the loop ends once the wait has run out.
        while (true)
        {
            long lastAdTime = User.Instance.Info.LastAdvertiseAt;
            int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 300);
            long remainTime = adTimeLimit - (Timer.GetTimestamp() - lastAdTime);
            if (remainTime <= 0)
            {
                BtnAdvertise.SetActive(true);
                BtnAdvertiseCash.SetActive(false);
                LabelAdvertise.text = L.Get("Label.FreeAd");
                LabelAdRemainTime.text = string.Empty;
                break;
            }

            LabelAdRemainTime.text = Timer.ToString((int)remainTime, false, true);
            // When the cash cost for the remaining time is zero, the instant-complete label
            // replaces the price.
            int cash = Calculator.TimeToCashValue((int)remainTime);
            LabelAdCash.gameObject.SetActive(cash > 0);
            LabelInstantComplete.gameObject.SetActive(cash <= 0);
            if (cash > 0)
            {
                LabelAdCash.text = cash.ToString();
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public void OnAdvertiseClick()
    {
        // Toggles the free ad option; the check icon is shown or hidden through its alpha.
        data.IsAdvertise = !data.IsAdvertise;
        IconAdvertiseCheck.alpha = data.IsAdvertise ? 1 : 0;
    }

    public void OnAdvertiseByCash()
    {
        if (advertiseByCashClickCheck)
            return;

        long lastAdTime = User.Instance.Info.LastAdvertiseAt;
		int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 300);
        long remainTime = adTimeLimit - (Timer.GetTimestamp() - lastAdTime);
        int cash = Calculator.TimeToCashValue((int)remainTime);
        // With double-click confirmation on, the first click that would cost cash only shows a
        // notice; a second click proceeds.
        if (cash > 0 && GameSettings.IsDoubleClickToUseCash && isCashUsageAlerted == false)
        {
            FloatingMessage.Create(L.Get("BuyAlert"), BtnAdvertiseCash);
            isCashUsageAlerted = true;
            return;
        }

        // Without enough of that currency the cash shop opens, and the confirmation is re-armed
        // for the next try.
        if (User.Instance.CheckCurrency("10200000", cash) == false)
        {
            CashShopUI.OpenCashShop(null, "roadside_shop_ad_buy");
            isCashUsageAlerted = false;
            return;
        }
        
        UIManager.Instance.ShowIndicator();
        advertiseByCashClickCheck = true;
        StartCoroutine(OnAdvertiseByCashAsync((int)remainTime));
    }

    private IEnumerator OnAdvertiseByCashAsync(int remainTime)
    {
        // The indicator stays up and further clicks stay blocked until one of the callbacks below
        // runs.
        var loader = new ActionHelper<ResponseUserShopList>(new UserShopShortenTimeAction(User.Instance.Context, -1, remainTime)
        {
            GameObject = this.gameObject
        });

        yield return loader.StartCoroutine(response =>
        {
            // On success the server's ad time replaces the local one, the countdown stops, and
            // advertising is switched on and checked.
            User.Instance.Info.LastAdvertiseAt = response.UserLastAdvertiseAt;
            StopCoroutine(CoroutineUpdateAdvertiseRemainTime);

            this.data.IsAdvertise = true;
            this.IconAdvertiseCheck.alpha = 1f;
            this.BtnAdvertise.SetActive(true);
            this.BtnAdvertiseCash.SetActive(false);
            this.LabelAdvertise.text = L.Get("Label.FreeAd");
            this.LabelAdRemainTime.text = string.Empty;

            this.isCashUsageAlerted = false;
            this.advertiseByCashClickCheck = false;

            UIManager.Instance.HideIndicator();
            return true;
        }, response =>
        {
            // On failure only the click guards and the indicator are reset, so the player can try
            // again.
            this.isCashUsageAlerted = false;
            this.advertiseByCashClickCheck = false;

            UIManager.Instance.HideIndicator();
            return false;
        });
    }

    public void OnTabClicked(GameObject selectedTab)
    {
        // Ignores untoggle events, clicks the tutorial does not allow, and repeat clicks on the
        // current tab.
        if (!selectedTab.GetComponent<UIToggle>().value
            || !Tutorial.Tutorial.Instance.IsEnable(this)
            || CurrentTab == selectedTab)
            return;

        CurrentTab = selectedTab;
        // The tab object's name serves as the warehouse id for both the item list and the capacity
        // bar.
        UpdateItemList(selectedTab.name);
        UpdateProgress(selectedTab.name);
    }
    
    private void UpdateItemList(string warehouseId)
    {
        if (!User.Instance.Warehouse.ContainsKey(warehouseId)) return;
        
        Dictionary<string, int> storage = User.Instance.Warehouse[warehouseId].Storage;
        if (storage == null) return;

        if (dataList == null)
        {
            dataList = new List<DataInfo>();
        }
        else
        {
            dataList.Clear();
        }

        foreach (var item in storage)
        {
            if (item.Value <= 0)
            {
                // DB에서 지우면 서버 에러나서 값 정리만 함
                continue;
            }
            
            // 시장 창고에는 채굴등급이 아닌 다이아만 보이게
            if (ConstData.Instance.Item[item.Key].Type == ItemType.Jewel && !item.Key.StartsWith("20601"))
            {
                continue;
            }
            
            dataList.Add(new DataInfo {DataId = item.Key, Count = item.Value});
        }
        
        // Sorts by count, largest first; because List.Sort is not stable, items with equal counts
        // can come in any order.
        dataList.Sort(delegate(DataInfo x, DataInfo y)
        {
            if (x.Count < y.Count)
            {
                return 1;
            }

            if (x.Count == y.Count)
            {
                return 0;
            }

            return -1;
        });

        // Gives the scroll list the new count; rows are filled by the SetItemSlot callback passed
        // to List.Init.
        List.UpdateData(dataList.Count);
    }

    private void SetItemSlot(ScrollListItem item, int index)
    {
        StartCoroutine(SetItemSlotCoroutine(item, index));
    }

    private IEnumerator SetItemSlotCoroutine(ScrollListItem item, int index)
    {
        // Fills the row one frame later; the row must be a RoadSideItemSlot, and its index selects
        // the dataList entry.
        yield return null;
        RoadSideItemSlot slot = item as RoadSideItemSlot;
        slot.SetItemSlot(index, dataList[index], 0.5f);
    }

    public void OnClickItem(GameObject obj)
    {
		if(null != labelSelectMsg)
			labelSelectMsg.gameObject.SetActive(false);
		if(null != amountContainer)
			amountContainer.SetActive(true);
		if(null != priceContainer)
			priceContainer.SetActive(true);

        RoadSideItemSlot selectedSlot = obj.GetComponent<RoadSideItemSlot>();
        // The slot's index points into dataList, so the two stay in step only while the list is
        // unchanged since the rows were filled.
        string itemId = dataList[selectedSlot.Index].DataId;
        int ownCount = dataList[selectedSlot.Index].Count;
		data.ItemId = itemId;
		data.OwnCount = ownCount;

        IconItem.gameObject.SetActive(true);
        UIHelper.SetItemIcon(IconItem, itemId, 0.8f);
		// Starts at half the owned count, kept within 1 to 10: owning 7 gives 3, owning 1 gives 1,
		// owning 50 gives 10.
		data.Quantity = Mathf.Clamp(ownCount / 2, 1, 10);

        itemData = ConstData.Instance.Item[itemId];
        // Starting price is the default unit price times the quantity, e.g. 3 items at 20 gives
        // 60.
        data.Price = data.Quantity * itemData.GameMoneyDefault;

        // Labels show the values with a leading x, e.g. x3 and x60.
        LabelAmountCount.text = string.Format("x{0}", data.Quantity);
		LabelPriceCount.text = string.Format("x{0}", data.Price);

        foreach (UIButton btn in Btns)
        {
            // Button states follow the new item's limits right away.
            UpdateChangeButton(btn.gameObject, ownCount, ref itemData);
        }

        UpdateEntryButton();
    }

    private void UpdateProgress(string warehouseId)
    {
        // Reads the current farm user's warehouse, and stops when the tab id is unknown or no
        // slider is set.
        if (!User.Instance.CurrentFarmUser.Warehouse.ContainsKey(warehouseId) || Slider == null) return;

        int total = User.Instance.CurrentFarmUser.Warehouse[warehouseId].GetTotalCount();
        int level = User.Instance.CurrentFarmUser.Warehouse[warehouseId].Level;
        int plusCapacity = 0;
        if (User.Instance.CurrentFarmUser.WarehouseExpand.ContainsKey(warehouseId))
        {
            plusCapacity = User.Instance.CurrentFarmUser.WarehouseExpand[warehouseId];
        }

        WarehouseSettingData warehouse
            = ConstData.Instance.WarehouseSetting.Find(delegate(WarehouseSettingData x) { return x.FacilityId == warehouseId && x.Level == level; });

        // Capacity is the base for this warehouse level plus any expansion: 45 items in 50 + 10
        // gives 0.75, bounced onto the slider over 1.2 seconds.
        int capacity = warehouse.Capacity + plusCapacity;
        float percent = total / (capacity * 1f);
        Holoville.HOTween.HOTween.To(Slider, 1.2f, "value", percent, false, Holoville.HOTween.EaseType.EaseOutBounce, 0f);

        LabelCapacity.text = string.Format("{0}/{1}", total, capacity);
    }

    public void OnChangeValueRelease()
    {
        isChangingValue = false;
    }

    public void OnChangeValuePress(GameObject btnObj)
    {
        // Only one repeat routine runs at a time; a press while one is running is ignored.
        if (!isChangingValue)
            StartCoroutine(ChangeValueRoutine(btnObj));
    }

    private IEnumerator ChangeValueRoutine(GameObject btnObj)
    {
        if (null == btnObj)
            yield break;
        isChangingValue = true;
        UIButton btn = btnObj.GetComponent<UIButton>();

        float minInterval = 0.0001f;
        float interval = 0.2f;
        int delta = 1;
        int changeCount = 0;

        // The first step happens at once, the next after 0.2 seconds, and later ones every 0.1
        // seconds. Steps 1 to 5 move by 1, steps 6 to 10 move by 5, and later steps move by 100.
        // The loop ends on release or when the button disables itself at a limit.
        while (isChangingValue && btn.isEnabled)
        {
            ChangeValue(btnObj, delta);
            var waitTime = Mathf.Max(interval, minInterval);
            var time = 0f;
            // The wait is counted in frame time and is cut short when the button is released.
            while (isChangingValue && time <= waitTime)
            {
                time += Time.deltaTime;
                yield return null;
            }

            changeCount++;
            interval = 0.1f;

            if (changeCount < 5)
            {
                delta = 1;
            }
            else if (changeCount < 10)
            {
                delta = 5;
            }
            else
            {
                delta = 100;
            }
        }

        // Also cleared when the loop ended because the button became disabled, so the next press
        // can start a new routine.
        isChangingValue = false;
    }

    private void ChangeValue(GameObject btnObj, int delta = 1)
    {
        if (btnObj == null || string.IsNullOrEmpty(btnObj.name) || data == null) return;

        // item 정보가 없다면 바꿀 필요없음
        if (itemData == null && !ConstData.Instance.Item.TryGetValue(data.ItemId, out itemData)) return;

        int ownCount = data.OwnCount;

        string btnName = btnObj.name;
        switch (btnName)
        {
            case "AmountBtnMinus":
            case "AmountBtnPlus":
            {
                int amountDelta = btnName == "AmountBtnMinus" ? -delta : delta;
                // Quantity stays between 1 and the smaller of 10 and the owned count. The price
                // moves by the default unit price per step and is then clamped to the range for
                // the new quantity. Example: with quantity 3, price 60, default 20, min 15 and max
                // 25, plus gives 4 and 80, inside the range 60 to 100.
                data.Quantity = Mathf.Clamp(data.Quantity + amountDelta, 1, Mathf.Min(10, ownCount));

                int priceDefault = itemData.GameMoneyDefault;
                data.Price = Mathf.Clamp(data.Price + amountDelta * priceDefault, data.Quantity * itemData.GameMoneyMin,
                    data.Quantity * itemData.GameMoneyMax);
                break;
            }
            case "PriceBtnMinus":
            case "PriceBtnPlus":
            {
                int amountDelta = btnName == "PriceBtnMinus" ? -delta : delta;
                // Price steps directly by delta, within the quantity times the item's minimum and
                // maximum unit price.
                data.Price = Mathf.Clamp(data.Price + amountDelta, data.Quantity * itemData.GameMoneyMin,
                    data.Quantity * itemData.GameMoneyMax);
                break;
            }
        }

        // ui 정보 변경
        if (LabelAmountCount != null)
        {
            LabelAmountCount.text = string.Format("x{0}", data.Quantity);
        }

        if (LabelPriceCount != null)
        {
            LabelPriceCount.text = string.Format("x{0}", data.Price);
        }

        // Every change re-evaluates all four buttons, so each one turns off at its limit, which
        // also ends a held repeat.
        foreach (UIButton btn in Btns)
        {
            if (btn != null)
            {
                UpdateChangeButton(btn.gameObject, ownCount, ref itemData);
            }
        }

        UpdateEntryButton();
    }

    private void UpdateChangeButton(GameObject btnObj, int ownCount, ref ItemData itemData)
    {
        if (null == btnObj || null == data) return;

        UIButton btn = btnObj.GetComponent<UIButton>();
        if (null == btn) return;

        // Enables each button only while its value can still move that way, using the same limits
        // as ChangeValue.
        switch (btnObj.name)
        {
            case "AmountBtnMinus":
                btn.isEnabled = data.Quantity > 1;
                break;
            case "AmountBtnPlus":
                btn.isEnabled = data.Quantity < Mathf.Min(10, ownCount);
                break;
            case "PriceBtnMinus":
                btn.isEnabled = data.Price > data.Quantity * itemData.GameMoneyMin;
                break;
            case "PriceBtnPlus":
                btn.isEnabled = data.Price < data.Quantity * itemData.GameMoneyMax;
                break;
        }
    }

    private void UpdateEntryButton()
    {
        if (BtnEntry == null || data == null)
            return;
        
        // Entry needs only a chosen item; quantity and price limits are checked again in
        // EntryAsync.
        BtnEntry.isEnabled = !string.IsNullOrEmpty(data.ItemId);
        Color c = BtnEntry.isEnabled ? Oncolor : Offcolor;
        if (LabelBtnEntry != null)
        {
            LabelBtnEntry.effectColor = c;
        }
    }

    public void OnEntry()
    {
        StopCoroutine("ChangeValueRoutine");
        isChangingValue = false;

        // Refuses entry when the user no longer holds the chosen quantity.
        if (!User.Instance.CheckSpendItem(data.ItemId, data.Quantity))
        {
            FloatingMessage.Create(L.Get("ResultType.NotEnoughItem"), BtnEntry.gameObject);
            return;
        }

        vegetableIdNoRemain = string.Empty;
        // When the sale would use up the last of an item, entry waits for two confirmations.
        // ShowLastUse calls back into CallEntryAsync, which shows the second prompt on its first
        // call and starts EntryAsync on its second.
        if (!User.Instance.CheckWillRemain(data.ItemId, data.Quantity, true, out vegetableIdNoRemain))
        {
            isShownLastVegetableMsg = false;
            CommonHelper.ShowLastUse(vegetableIdNoRemain, new EventDelegate(CallEntryAsync));
            return;
        }

        StartCoroutine(EntryAsync());    
    }

    public void CallEntryAsync()
    {
        if (!isShownLastVegetableMsg)
        {
            isShownLastVegetableMsg = true;
            CommonHelper.ShowLastUseConfirmed(vegetableIdNoRemain, new EventDelegate(CallEntryAsync));
            return;
        }

        StartCoroutine(EntryAsync());
    }

    public IEnumerator EntryAsync()
    {
        // Repeats the limits kept by ChangeValue: quantity 1 to 10, and price within the quantity
        // times the unit minimum and maximum. Any failure shows an alert and sends nothing.
        if (data == null || !ConstData.Instance.Item.TryGetValue(data.ItemId, out itemData) || data.Quantity < 1 ||
            data.Quantity > 10 || data.Price < data.Quantity * itemData.GameMoneyMin ||
            data.Price > data.Quantity * itemData.GameMoneyMax)
        {
            AlertUI alert = UIManager.Instance.Open<AlertUI>();
            if (alert != null)
            {
                alert.Show(L.Get("ResultType.Invalid"));
            }

            yield break;
        }

		UIManager.Instance.ShowIndicator();

        var helper = new ActionHelper<ResponseUserShopList>(new UserShopSellAction(User.Instance.Context, index, data.ItemId, data.Quantity, data.Price, data.IsAdvertise)
        {
            GameObject = this.gameObject
        });
        yield return helper.StartCoroutine(response =>
        {
            // Only a newer ad time from the server replaces the local one.
            if (response.UserLastAdvertiseAt > User.Instance.Info.LastAdvertiseAt)
            {
                User.Instance.Info.LastAdvertiseAt = response.UserLastAdvertiseAt;
            }

            if (ui != null)
            {
                // Closes before the parent animates the updated slot; both steps rely on the ui
                // and index set by Init.
                Close();
                ui.ShopSellAnimation(index, response.UpdateShopSlot);
            }

            UIManager.Instance.HideIndicator();
            // Plays the goods sound after a successful listing.
            SoundManager.Instance.PlaySound("roadsideshop_goods.ogg", SoundType.E_EFFECT_TYPE);
            return true;
        }, response =>
        {
            // On failure only the indicator is hidden; the popup stays open with the same choices.
            UIManager.Instance.HideIndicator();
            return false;
        });
    }
   }
}
