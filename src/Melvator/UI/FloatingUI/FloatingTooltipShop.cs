/*
 * Shows a sell tooltip for one stored item. Show reads the owned count from the item's warehouse,
 * fills the labels and icon, and starts the quantity at half the stock. The minus and plus buttons
 * change that quantity, either once per press or repeatedly while held. Every change goes through
 * ChangeValue, which recomputes the price and which buttons are enabled. Selling may first pass a
 * last-item warning or a confirm dialog, and then sends a sell action with the quantity and price
 * computed here.
 */
namespace Melvator.UI.FloatingUI {
	using System.Collections;
	using System.Collections.Generic;
	using Melvator;
	using Melvator.Action;
	using Melvator.Data;
	using Melvator.Farm;
	using Melvator.GameAction.User;
	using Melvator.Response;
	using Melvator.UI.Screen;
	using Melvator.UI.small;
	using Melvator.Types;
	using Melvator.Util;
	using UnityEngine;

	/// <summary>
	/// 	Tooltip 판매 UI
	/// </summary>
	public class FloatingTooltipShop : MonoBehaviour {
		public UISprite IconItem;

		public UILabel LabelItem;
		public UILabel LabelDesc;

		public UILabel LabelAmountCount;
		public UILabel LabelPriceCount;

		public UIButton BtnSell;
		public UILabel LabelSell;
		public List<UIButton> Btns;

		public UITable PriceTable;

		private GameObject StorageUIObject;

		private int index = 0;
		private ItemData itemData;

		private int itemQuantity = 1;
		private int itemCount = 0;
		private int itemPrice = 0;

		// 연타를 체크하기 위한 변수.
		private bool isChangingValue;

		#region Gray colors
		/// <summary>
		/// Outline colors for the sell label: the same green at full alpha when selling is
		/// possible, and at alpha 60 when it is not.
		/// </summary>
		private Color Oncolor = new Color32(55, 130, 0, 255);
		private Color Offcolor = new Color32(55, 130, 0, 60);
		#endregion

		/// <summary>
		/// Shows the.
		/// </summary>
		public void Show(GameObject obj, string itemId) {
			this.StorageUIObject = obj;
			this.itemCount = 0;
			this.itemQuantity = 1;
			this.itemPrice = 0;

			// On an unknown id the method returns with the counts already zeroed but before any
			// label is set, so the previous labels stay on screen.
			if(!ConstData.Instance.Item.TryGetValue(itemId, out itemData)) {
				return;
			}

			// The result of FindWarehouseId is used directly as a key into Warehouse, so the item
			// is expected to map to an existing warehouse.
			string warehouseId = User.Instance.FindWarehouseId(itemId);
			var storage = User.Instance.Warehouse[warehouseId].Storage;

			if(LabelItem != null) {
				LabelItem.text = L.Item(itemId);
			}
			if(LabelDesc != null) {
				string desc = null;

				// Livestock products, storage expansion material and logging items use a per-item
				// description key. Jewel, food and product items share a key per type and
				// producing facility. Any other type uses one key per type.
				switch(this.itemData.Type) {
				case ItemType.LivestockProduct:
				case ItemType.StorageExpansionMaterial:
				case ItemType.Logging:
					desc = L.Get("Item." + itemId + ".DESC");
					break;

				case ItemType.Jewel:
				case ItemType.Food:
				case ItemType.Product:
					desc = L.Get("ItemType." + this.itemData.Type.ToString() + ".Facility." + this.itemData.FacilityId + ".DESC");
					break;

				default:
					desc = L.Get("ItemType." + this.itemData.Type.ToString() + ".DESC");
					break;
				}
					
				// Newlines are replaced with spaces so the description shows as one continuous run
				// of text.
				LabelDesc.text = desc.Replace('\n', ' ');
			}

			UIHelper.SetItemIcon(this.IconItem, itemId, 0.65f);

			// A missing entry leaves itemCount at 0. The start quantity is half the stock, at
			// least 1: 7 owned gives 3, and 1 owned gives 1. With 0 owned it starts at 1, and
			// ChangeValue then lowers it to 0, which disables selling.
			storage.TryGetValue(itemId, out this.itemCount);
			itemQuantity = Mathf.Max(1, itemCount / 2);
			ChangeValue();
		} // End of Show.

		/// <summary>
		///  버튼 클릭 릴리즈
		/// </summary>
		public void OnChangeValueRelease() {
			isChangingValue = false;
		}

		/// <summary>
		/// 버튼 클릭
		/// </summary>
		public void OnChangeValuePress(GameObject btnObj) {
			// 호출 할 때 마다 루틴을 도는 것이 아니고 최초 한번 루틴을 돈다.
			if(!isChangingValue) {
				// Only the first press starts the repeat loop; further press events while it runs
				// are ignored until release clears the flag.
				StartCoroutine(ChangeValueRoutine(btnObj));
			}
		}

		/// <summary>
		/// 버튼 누를 시 구매량을 변경한다.
		/// </summary>
		private IEnumerator ChangeValueRoutine(GameObject btnObj) {
			if(null == btnObj) {
				yield break;
			}

			isChangingValue = true;

			UIButton btn = btnObj.GetComponent<UIButton>();

			const float minInterval = 0.0001f;
			float interval = 0.2f;
			int delta = 1;
			int changeCount = 0;

			// Repeats until release, or until the button itself is disabled, which
			// UpdateChangeButton does once the quantity reaches 1 or the owned count.
			while(isChangingValue && btn.isEnabled) {
				ChangeValue(btnObj, delta);

				float waitTime = Mathf.Max(interval, minInterval);
				float time = 0.0f;

				// Release cuts the wait short, and the outer loop then ends without another
				// change.
				while(isChangingValue && time <= waitTime) {
					time += Time.deltaTime;
					yield return null;
				}

				++changeCount;
				// The first step waits 0.2 s and later steps 0.1 s. The first five changes are 1,
				// the next five are 5, then 100, so holding plus from 1 reaches 6, then 31, then
				// jumps by 100, always capped at the owned count.
				interval = 0.1f;

				if(changeCount < 5) {
					delta = 1;
				} else if(changeCount < 10) {
					delta = 5;
				} else {
					delta = 100;
				}
			}

			isChangingValue = false;
		}

		/// <summary>
		/// 	밸류값 변경
		/// </summary>
		/// <param name='btnObj'>
		/// Value
		/// </param>
		/// <param name='delta'>
		/// 추가 할 값
		/// </param>
		private void ChangeValue(GameObject btnObj = null, int delta = 1) {
			var ownCount = itemCount;

			// 개별 조정.
			if(null != btnObj) {
				switch(btnObj.name) {
				case "AmountBtnMinus":
				case "AmountBtnPlus":
					{
						var change = (btnObj.name == "AmountBtnMinus") ? -delta : +delta;
						// Manual changes stay between 1 and the owned count.
						itemQuantity = Mathf.Clamp(itemQuantity + change, 1, ownCount);
						break;
					}
				}
			}

			// 값보정
			itemQuantity = Mathf.Min(itemQuantity, ownCount);
			// Unit price is two fifths of GameMoneyMax in integer math, rounding down: a
			// GameMoneyMax of 13 gives 26 / 5 = 5 per item, and 3 items cost 15.
			var itemPricePer = itemData.GameMoneyMax * 2 / 5;
			itemPrice = itemPricePer * (int)itemQuantity;

			// 수치 표시
			if(LabelAmountCount != null) {
				LabelAmountCount.text = string.Format("x{0}", itemQuantity);
			}
			if(LabelPriceCount != null) {
				LabelPriceCount.text = string.Format("{0}", itemPrice);
			}
			if(PriceTable != null) {
				PriceTable.Reposition();
			}

			// 버튼 반응 정보 갱신.
			foreach(var it in Btns) {
				if(null == it) {
					continue;
				}
				UpdateChangeButton(it.gameObject, ownCount, ref itemData);
			}

			UpdateBtnSell();

		} // End of ChangeValue.

		/// <summary>
		///  텀버튼 갱신
		/// </summary>
		private void UpdateChangeButton(GameObject btnObj, int ownCount, ref ItemData itemData) {
			if(null == btnObj) {
				return;
			}

			UIButton btn = btnObj.GetComponent<UIButton>();
			if(null == btn) {
				return;
			}

			switch(btnObj.name) {
			case "AmountBtnMinus":
				btn.isEnabled = (itemQuantity > 1);
				break;

			case "AmountBtnPlus":
				btn.isEnabled = ((int) itemQuantity < ownCount);
				break;
			}
		} // End of UpdateChangeButton.

		/// <summary>
		///  판매버튼 
		/// </summary>
		private void UpdateBtnSell() {
			if(null == BtnSell) {
				return;
			}
			// Only a quantity of 0, which happens when nothing is owned, disables selling.
			BtnSell.isEnabled = (itemQuantity != 0);

			Color color = (BtnSell.isEnabled) ? Oncolor : Offcolor;
			if(LabelSell != null) {
				this.LabelSell.effectColor = color;
			}
		}

		/// <summary>
		/// 	판매버튼
		/// </summary>
		public void OnBtnSell() {
			// The tooltip is hidden before any warning or confirm dialog appears.
			FloatingUI.Instance.tooltip.Hide();

			// 최후 아이템 잔존 경고.
			string resultDesc = null;
			// When CheckWillRemain fails, its warning is shown and the sale runs only through that
			// dialog's callback. Otherwise, expansion materials and logging items still need a
			// confirm dialog, and all other items sell at once.
			if(!User.Instance.CheckWillRemain(itemData.Id, itemQuantity, true, out resultDesc)) {
				CommonHelper.ShowLastUse(resultDesc, new EventDelegate(SellCallback));
			} else {
				if(itemData.Type == ItemType.LandExpansionMaterial || itemData.Type == ItemType.StorageExpansionMaterial
					|| itemData.Type == ItemType.Logging) {
					ConfirmUI ui = UIManager.Instance.Open<ConfirmUI>();
					if(ui != null) {
						ui.Text = L.Format("Tooltip.Shop.Confirm", L.Item(itemData.Id), itemQuantity);
						ui.okCallback = new EventDelegate(() => {
							SellCallback();
						});
					}
				} else {
					SellCallback();
				}
			}
		}

		/// <summary>
		/// 	판매 버튼 콜백
		/// </summary>
		public void SellCallback() {
			// The coroutine is hosted by the FloatingUI singleton rather than by this tooltip,
			// which OnBtnSell has already hidden.
			FloatingUI.Instance.StartCoroutine(SellCoroutine());
		}

		/// <summary>
		/// 	판매 버튼 콜백
		/// </summary>
		private IEnumerator SellCoroutine() {
			// Quantity and price are sent as computed by the last ChangeValue. The storage UI
			// object passed to Show is attached to the action.
			var action = new FloatingTooltipSellAction(User.Instance.Context, itemData.Id, itemQuantity, itemPrice);
			action.GameObject = this.StorageUIObject;

			// 액션 헬퍼를 통해 에러처리.
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);

			yield return helper.StartCoroutine(response => {
				return true;
			}, response => {
				// On failure, a floating message with the result is shown over this tooltip.
				FloatingMessage.Create(helper.Response.Result, this.gameObject);
				return false;
			});
		}
	} // End of class FloatingTooltipShop.
}
