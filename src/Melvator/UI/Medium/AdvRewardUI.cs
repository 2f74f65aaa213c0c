/*
 * Shows the rewards of a finished adventure and sends the matching earn events when it closes.
 * Init must run first, because it stores the values that OnCloseCoroutine later reports. Labels
 * and icons that are not assigned are skipped. The isClosed flag lets the close sequence run only
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.Medium {
	public class AdvRewardUI : UIBase {
		public UILabel LabelExp, LabelGameMoney,LabelQP;
		public UISprite ItemIcon;
		public UILabel LabelCount;
		public UISprite IconQP;

		int exp,earnedLevel,gameMoney,melvatorPoint;
		CountData item;
		string melvatorPointId;
		bool isClosed;

		/// <summary>
		/// Each assigned widget shows its value; the item count label is hidden for counts of 1 or
		/// less.
		/// </summary>
		public void Init(int exp,int earnedLevel,int gameMoney,int melvatorPoint,CountData item,string melvatorPointId) {
			this.exp = exp;
			this.earnedLevel = earnedLevel;
			this.gameMoney = gameMoney;
			this.melvatorPoint = melvatorPoint;
			this.item = item;
			this.melvatorPointId = melvatorPointId;

			if (LabelExp != null) {
				LabelExp.text = exp.ToString();
			}

			if (LabelGameMoney != null) {
				LabelGameMoney.text = gameMoney.ToString();
			}

			if (LabelQP != null) {
				LabelQP.text = melvatorPoint.ToString();
			}

			if (IconQP != null) {
				UIHelper.SetItemIcon(IconQP,melvatorPointId,0.5f);
			}

			if (ItemIcon != null) {
				// Only this one item id is drawn at 1.2 scale; every other item id uses 0.8.
				float scale = (item.DataId == "10400000") ? 1.2f : 0.8f;				
				UIHelper.SetItemIcon(ItemIcon,item.DataId,scale);
			}

			if (LabelCount != null) {
				if (item.Count <= 1) {
					LabelCount.gameObject.SetActive(false);
				} else {
					LabelCount.text = item.Count.ToString();
				}
			}
		}

		public override void OnBackBtn() {
			OnClose();
		}

		public void OnClose () {
			// Repeated back presses or close taps return here, so the earn events fire only once.
			if (isClosed) {
				return;
			}
			
			isClosed = true;

			StartCoroutine(OnCloseCoroutine());
		}

		/// <summary>
		/// Experience and both currencies are reported first. After a 0.1 s pause the item is
		/// reported, and then the UI closes itself.
		/// </summary>
		IEnumerator OnCloseCoroutine() {
			User user = User.Instance;

			user.EventEarnExp(gameObject, exp, earnedLevel);
			user.EventEarnCurrency(gameObject, "10100000", gameMoney);			
			user.EventEarnCurrency(gameObject, melvatorPointId, melvatorPoint);

			yield return new WaitForSeconds(0.1f);

			if (item.DataId == "10400000") {
				user.EventEarnCurrency(gameObject, item.DataId, item.Count);// 티켓은 아이템 리스트에 없음
			} else {			
				Data.ItemData itemData;

				// Items missing from ConstData.Item get no earn event.
				if (ConstData.Instance.Item.TryGetValue(item.DataId, out itemData)) {					
					user.EventEarnItem(gameObject, item.DataId, item.Count);
				}
			}

			UIManager.Instance.Close(this, string.Empty);
		}
	}
}
