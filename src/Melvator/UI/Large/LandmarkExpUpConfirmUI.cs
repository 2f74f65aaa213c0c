/*
 * Confirmation popup for spending decorations on landmark exp. Init fills a grid with exactly ten
 * slots and shows the gold cost; a slot gets an icon only if it has a selected id the user still
 * owns. OnConfirm checks the balance. If it is short, a purchase popup opens whose callback
 * finishes the confirm; otherwise the popup closes and calls MainUI.OnConfirm.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;

using Melvator.UI.Slot;
using Melvator.UI.small;

namespace Melvator.UI.Large
{
	public class LandmarkExpUpConfirmUI : UIBase
	{
		public LandmarkExpUpUI MainUI;
		
		public UIGrid grid;
		public GameObject Slot;
		public UILabel LabelAmount;

		int gameMoneyAmount;
		
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
		
		public void Init(List<string> idList, int gameMoneyAmount)
		{
			Dictionary<string, Model.FacilityModel> models = User.Instance.Facility;
	
			for (int i = 0; i < 10; ++i) {
				GameObject slot = (GameObject)Instantiate(Slot);
				LevelUpSlot item = slot.GetComponent<LevelUpSlot>();

				slot.transform.parent = grid.transform;
				slot.transform.localScale = new Vector3(1f,1f,1f);
				slot.SetActive(true);

				if (idList.Count > i && item != null) {
					if ( !models.ContainsKey(idList[i]) ) {
						// An id no longer in the user's facilities leaves its slot visible but
						// empty.
						continue;
					}

					string dataId = models[idList[i]].DataId;
					slot.name = dataId;
					
					if(item.iconNew != null) {
						item.iconNew.SetActive(true);
					}
					
					UIHelper.SetDecoIcon(item.iconItem, dataId, 0.75f);
				}
			}

			this.gameMoneyAmount = gameMoneyAmount;
			LabelAmount.text = gameMoneyAmount.ToString();
		}
		
		public void OnConfirm()
		{
			if ( !User.Instance.CheckCurrency("10100000", gameMoneyAmount) ) {
				small.BuyResourceUI ui = UIManager.Instance.Open<small.BuyResourceUI>();
				if ( ui != null ) {
					string feature = "Farm.Facility.Landmark.ExpUp";
					// Asks only for the shortfall, e.g. a cost of 500 with 320 held asks for 180.
					ui.Show("10100000", (gameMoneyAmount - User.Instance.GetCurrency("10100000")), feature);
					ui.SetInfo(ConfirmCallback);
				}
			} else {
				UIManager.Instance.Close(this);
				MainUI.OnConfirm();
			}
		}
		
		public void ConfirmCallback()
		{
			UIManager.Instance.Close(this);
			MainUI.OnConfirm();
		}
	}
}
