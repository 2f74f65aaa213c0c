/*
 * Runs the market screen: a grid of item slots built from the user's market list, plus an optional
 * paid add-slot button at the end. Awake reads the slot price list and builds the grid. Start then
 * loops once a second to update the countdown and the early refresh cost, and it refreshes
 * automatically when the time runs out. Buying an item, buying a slot and refreshing each go
 * through a server action whose success handler updates User.Instance.Market and then rebuilds or
 * reinitialises slots. numOfProgressingSlot and isRefreshing keep the automatic refresh from
 * running while a slot purchase or another refresh is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator.Data;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Market;
using Melvator.Response;
using Melvator.Model;
using Melvator.Util;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
	public class MarketUI: UIBase
	{
		public UIGrid						Grid;
		public GameObject					Slot;
		public UILabel						LabelTimer;
		public UILabel						LabelRefreshCost;

		/// <summary>
		/// A value of -1 means no slot is selected. OnSelectSlot sets it, and it is reset after an
		/// item purchase completes.
		/// </summary>
		private int							selectedSlotIdx = -1;
		/// <summary>
		/// Holds one entry per grid child in market list order, with the add-slot button last when
		/// it is shown. An entry is null if the prefab lacks MarketSlot.
		/// </summary>
		private List<MarketSlot>			slotObj;
		/// <summary>
		/// Holds the price of the next paid slot at the index equal to the count of slots already
		/// paid for. For example, "100, 200" becomes {"100","200"}, so after one paid slot the next
		/// one costs 200, and after two paid slots no button is shown.
		/// </summary>
		private string[] 					addSlotPrices;
		private GameObject					addSlot;
		/// <summary>
		/// Set on the first tap of a cash action when double-tap confirm is on, so that only the
		/// second tap goes ahead. It is cleared when an action goes ahead or the cash shop opens,
		/// and because it is shared by the add-slot and refresh buttons, a first tap on one also
		/// arms the other.
		/// </summary>
		private bool						isCashUsageAlerted;

		/// <summary>
		/// Counts pending add-slot requests. While it is above zero, further add-slot taps and the
		/// automatic refresh are blocked.
		/// </summary>
		private int							numOfProgressingSlot;
		private bool						isRefreshing;
		/// <summary>
		/// Holds the early refresh price, which is recomputed every second from the remaining time
		/// and sent with the refresh request.
		/// </summary>
		private int							refreshCashAmount;

		public void Close()
		{
			UIManager.Instance.Close(this, string.Empty);
		}

		void Awake()
		{
			//슬롯추가 가격정보 배열구성
			var priceStr = SettingData.GetSettingValue("MarketSlotPriceList", null);
			// Without a price list the screen closes before it builds any slots.
			if(string.IsNullOrEmpty(priceStr))
			{
				Close();
				return;
			}
			addSlotPrices = priceStr.Replace(" ", string.Empty).Split(new char[] {','});
			if(addSlotPrices == null)
			{
				Close();
				return;
			}
			
			RefreshList();
		}

		void RefreshList()
		{
			// Nothing is rebuilt when the market list is empty or the grid references are not set.
			if(User.Instance.Market == null || User.Instance.Market.Count <= 0 || Grid == null || Slot == null) return;
			// All grid children and tracked slots are destroyed and then recreated from the
			// current market list, so this can be called after any change to that list.
			while (Grid.transform.childCount > 0)
			{
				NGUITools.Destroy(Grid.transform.GetChild(0).gameObject);
			}
			Grid.transform.DetachChildren();
			if(slotObj == null) slotObj = new List<MarketSlot>();
			for(int i = 0; i < slotObj.Count; i++)
			{
				if(slotObj[i] != null) Destroy(slotObj[i].gameObject);
			}
			slotObj.Clear();
			var list = User.Instance.Market;
			
			//이미지 슬롯 추가한 이력 계산
			var paymentCount = 0;
			// Slots flagged IsPaid count the extra slots already bought, and this count indexes
			// addSlotPrices.
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].IsPaid) paymentCount++;
			}
			
			//더 이상 추가할 수 없을 때는 추가슬릇 보여주지 말기.
			var addSlotPrice = 0;
			// The button shows only if a further price exists and parses as an int, so 3 paid
			// slots with 3 prices hides it. The parsed price is passed to every slot's Init, not
			// only to the button's.
			var isCanAddSlot = (paymentCount < addSlotPrices.Length && int.TryParse(addSlotPrices[paymentCount], out addSlotPrice));
			
			//슬롯갯수(등록된 항목 + 슬롯추가 버튼)
			var slotCount = list.Count;
			if(isCanAddSlot) slotCount++;
			
			//슬롯생성
			for(var i = 0; i < slotCount; i++)
			{
				var tt = NGUITools.AddChild(Grid.gameObject, Slot);
				tt.SetActive(true);
				tt.transform.localScale = new Vector3(0.8f,0.8f,1f);
				var isAddButton = false;
				// The slot at index list.Count is the add-slot button, which is how OnSelectSlot
				// tells it apart from item slots.
				if(i == list.Count)
				{
					addSlot = tt;
					isAddButton = true;
				}
				var cachomat = tt.GetComponent<MarketSlot>();
				if(cachomat != null)
				{
					cachomat.Init(this,i,isAddButton,addSlotPrice);
				}
				
				slotObj.Add(cachomat);
			}
			Grid.Reposition();
		}

		IEnumerator Start()
		{
			var timeInterval = SettingData.GetSettingValueAsInteger("MarketRefreshTime", 14400);
			// Loops for the life of the screen. Each pass updates the labels and then either waits
			// one second or runs a refresh and waits for it to finish.
			while(true)
			{
				var now = Timer.GetTimestamp();
				// The refresh timestamp plus the interval gives the end time, with 14400 as the
				// interval when the setting is missing. The remaining time goes negative once the
				// refresh is overdue.
				var endAt = User.Instance.MarketRefreshedTime + timeInterval;
				var remains = endAt - now;

				if(LabelTimer != null)
				{
					LabelTimer.text = L.Format("Pamphlet.Timer", Timer.ToString(remains));
				}

				if(LabelRefreshCost != null)
				{
					var factor = SettingData.GetSettingValueAsFloat("MarketRefreshFactor", 1);
					// The cost comes from the remaining seconds, scaled by the MarketRefreshFactor
					// setting.
					refreshCashAmount = Calculator.TimeToCashValue((int)remains, true, factor);
					LabelRefreshCost.text = refreshCashAmount.ToString();
				}
				
				// The automatic refresh runs only when time is up and no slot purchase or other
				// refresh is pending. Otherwise the check repeats a second later.
				if(remains <= 0 && numOfProgressingSlot <= 0 && isRefreshing == false)
				{
					yield return StartCoroutine(RefreshCoroutine());
				}
				else
				{
					yield return new WaitForSeconds(1);
				}
			}
		}
		
		IEnumerator RefreshCoroutine()
		{
			// The flag and the indicator stay set until the request finishes, because this
			// coroutine waits on the helper.
			isRefreshing = true;
			UIManager.Instance.ShowIndicator();

			var helper = new ActionHelper<ResponseMarketList>(
				new MarketRefreshAction(User.Instance.Context, refreshCashAmount) { GameObject = gameObject }
				, false, false);
			yield return helper.StartCoroutine(
				response =>
				{
					// The server's list and timestamp replace the local ones, which resets the
					// countdown in Start, and then the grid is rebuilt.
					User.Instance.Market = response.MarketList;
					User.Instance.MarketRefreshedTime = response.MarketRefreshedTime;
					RefreshList();
					return true;
				}
				, null, false);

			UIManager.Instance.HideIndicator();
			isRefreshing = false;
		}
		
		public void OnSelectSlot(int slotIdx)
		{
			selectedSlotIdx = slotIdx;
			// An index equal to the market count is the add-slot button, and any lower index is an
			// item.
			if(selectedSlotIdx == User.Instance.Market.Count)
			{
				OnBuySlot();
			}
			else
			{
				OnBuyItem();
			}
		}
		
		void OnBuyItem()
		{
			var slot = User.Instance.Market[selectedSlotIdx];
			// Items already bought are ignored.
			if(slot.IsPurchased) return;
			
			var helper = new ActionHelper<ResponseBase>(
				new MarketBuyItemAction(User.Instance.Context,selectedSlotIdx) { GameObject = gameObject }
				, false, false);
			helper.StartCoroutine(
				response =>
				{
					slot.IsPurchased = true;
					// Only this slot is reinitialised, and the grid is not rebuilt.
					slotObj[selectedSlotIdx].Init(this,selectedSlotIdx,false,0);
					selectedSlotIdx = -1;
					return true;
				}
				, response =>
				{
					if(response.Result == Melvator.Types.ResultType.NotEnoughGameMoney)
					{
						var popup = UIManager.Instance.Open<BuyResourceUI>();
						if(popup != null)
						{
							// The shortfall is the item price minus the current coins. The popup
							// retries through OnBuyItem, which reads selectedSlotIdx again.
							var needed = slot.Price - (int)User.Instance.Info.GameMoney;
							popup.Show("10100000", needed, "market_buyItem");
							popup.SetInfo(OnBuyItem);
						}
						return true;
					}
					else if(response.Result == Melvator.Types.ResultType.AlreadyCompleted)
					{
						// When the server reports the item as already bought, the slot is marked
						// purchased locally, the same as on success.
						FloatingMessage.Create(L.Get("Recommend.AlreadyBought"), slotObj[selectedSlotIdx].gameObject);
						slot.IsPurchased = true;
						slotObj[selectedSlotIdx].Init(this,selectedSlotIdx,false,0);
						selectedSlotIdx = -1;
						return true;
					}
					return false;
				}
				, false);
		}
		
		void OnBuySlot()
		{
			if(numOfProgressingSlot > 0) return;
			
			if(User.Instance.Market == null || User.Instance.Market.Count <= 0) return;
			var paymentCount = 0;
			for(int i = 0; i < User.Instance.Market.Count; i++)
			{
				if(User.Instance.Market[i].IsPaid) paymentCount++;
			}
			// This repeats RefreshList's price lookup, so a tap cannot buy past the end of the
			// price list or at a price that does not parse.
			if(paymentCount >= addSlotPrices.Length) return;
			
			var addSlotPrice = 0;
			if(!int.TryParse(addSlotPrices[paymentCount], out addSlotPrice)) return;
			
			// When the premium currency is short, the cash shop opens and the double-tap confirm
			// is disarmed.
			if(!User.Instance.CheckCurrency("10200000", addSlotPrice))
			{
				CashShopUI.OpenCashShop(null, "market_buySlot");
				isCashUsageAlerted = false;
				return;
			}

			if(GameSettings.IsDoubleClickToUseCash && isCashUsageAlerted == false)
			{
				FloatingMessage.Create(L.Get("BuyAlert"), addSlot);
				isCashUsageAlerted = true;
				return;
			}
			isCashUsageAlerted = false;
			
			// The index is taken before the request. After RefreshList recreates the slots, the
			// same index may point at a different slot object.
			var slotIdx = slotObj.Count-1;
			
			numOfProgressingSlot++;
			SetSlotLoading(slotIdx,true);
			
			var helper = new ActionHelper<ResponseMarket>(
				new MarketBuySlotAction(User.Instance.Context) { GameObject = gameObject }
				, false, false);
			helper.StartCoroutine(
				response =>
				{
					// The new slot is appended locally instead of reloading the whole market.
					User.Instance.Market.Add(response.MarketSlot);
					RefreshList();
					numOfProgressingSlot--;
					SetSlotLoading(slotIdx,false);
					return true;
				}
				, response =>
				{
					numOfProgressingSlot--;
					SetSlotLoading(slotIdx,false);
					// This result means no more slots can be added, so the button is removed.
					if(response.Result == Melvator.Types.ResultType.NotEnoughSlotCapacity)
					{
						if(addSlot != null)
						{
							FloatingMessage.Create(L.Get("Recommend.AlreadyBought"), addSlot);
							Destroy(addSlot);
							addSlot = null;
						}
						return true;
					}
					return false;
				}
				, false);
		}
		
		public void OnRefreshList(GameObject btn)
		{
			// Uses the same double-tap confirm as buying a slot.
			if(GameSettings.IsDoubleClickToUseCash && isCashUsageAlerted == false)
			{
				FloatingMessage.Create(L.Get("BuyAlert"), btn);
				isCashUsageAlerted = true;
				return;
			}
			isCashUsageAlerted = false;
			
			// Sends the same refresh request as the timer, with the current refreshCashAmount.
			StartCoroutine(RefreshCoroutine());
		}

		void SetSlotLoading(int slotIdx, bool flag)
		{
			// Indexes past the end of slotObj are ignored.
			if(slotObj == null || slotObj.Count <= slotIdx)
			{
				return;
			}

			var tmp = slotObj[slotIdx];
			if(tmp.LoadingSpin != null)
			{
				tmp.LoadingSpin.SetActive(flag);
			}
		}
		
		public void OnGuide()
		{
			// Unlike the laboratory screen, the market stays open when its guide opens.
			UIManager.Instance.Open<MarketGuideUI>();
		}
	}

}
