/*
 * Fills a storage-full popup for one warehouse id and wires its shortcut buttons to camera moves
 * or other screens. Init must run first: it stores the id in warehouseId, which OnClickBtn and
 * GotoStorage later read to choose between the special storage screen and the regular one. Init
 * switches on the slot objects for that warehouse, sets icons and localized labels, and enables
 * each shortcut from the user's current state, tinting the label outline to match. Every Goto
 * handler that gets past its guard closes this popup before moving the camera or opening the next
 * screen.
 */
using System.Collections.Generic;
using System.Collections;
using Melvator;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Data;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.UI.small
{
    public class AlertStorageExpandUI : UIBase {
		public List<GameObject> CropsStorageSlots;
		public List<GameObject> StorageSlots;
		public List<GameObject> SpecialStorageSlots;
        public UIGrid Grid;
        public UIScrollView ScrollView;
		public UILabel LabelTitle;
		public UILabel LabelText;
		public UILabel LabelText2;
		public UILabel LabelBtn;
        public UISprite Icon;

        public UIButton GotoNpcBtn;
        public UIButton GotoAdvAirshipBtn;
        public UIButton GotoBoardBtn;
        public UIButton GotoRoadSideBtn;
        public UIButton GotoStorageSellBtn;
		public UIButton GotoMelvatorBtn;
        public UILabel GotoNpcBtnLabel;
        public UILabel GotoAdvAirshipBtnLabel;
        public UILabel GotoBoardBtnLabel;
        public UILabel GotoRoadsideBtnLabel;
        public UILabel GotoStorageSellBtnLabel;
		public UILabel GotoMelvatorBtnLabel;
		public UILabel HowToEmptyLabel;
		public UILabel StorageSellLabel;
		public UISprite StorageSellIcon;

        /// <summary>
        /// Set only by Init; stays null until Init runs, so the click handlers depend on Init
        /// having been called first.
        /// </summary>
        private string warehouseId;

		public void Init(string warehouseId, string title, string text, string btnText) {

            this.warehouseId = warehouseId;
			LabelTitle.text = title;
			LabelText.text = text;
			LabelBtn.text = btnText;

			List<GameObject> slots = null;
			// Only these three ids choose a slot list; any other id leaves slots null and no slot
			// object is switched on. A null warehouseId would throw here, because Equals is called
			// on it.
			if (warehouseId.Equals(Define.SpecialStorageId)) { slots = SpecialStorageSlots; }
			else if (warehouseId.Equals(Define.StorageId)) { slots = StorageSlots; }
			else if (warehouseId.Equals(Define.MelvatorHouseId)) { slots = CropsStorageSlots; }
			
			if (slots != null) {
				// Slots are only switched on, never off, and null entries in the list are skipped.
				foreach (GameObject @object in slots) {
					if (@object != null) {
						@object.SetActive(true);
					}
				}
			}

			if (Icon != null) {
				UIHelper.SetIcon(Icon, warehouseId, 1.2f);
			}

			if (StorageSellIcon != null) {
				UIHelper.SetIcon(StorageSellIcon, warehouseId, 0.45f);
			}

			if (LabelText2 != null) {
				LabelText2.text = title;
			}
			
            if (GotoNpcBtn != null && GotoNpcBtnLabel != null) {
                // A null quest list counts the same as an empty one, so the button stays disabled;
                // the Count check is reached only after the null check passes.
                GotoNpcBtn.isEnabled = !User.Instance.IsVisiting && User.Instance.NpcQuest != null && User.Instance.NpcQuest.Count > 0;
				GotoNpcBtnLabel.effectColor = GotoNpcBtn.isEnabled? ConstButtonColor.labelOutlineEnabledYellow: ConstButtonColor.labelOutlineDisabledYellow;
            }
			
			if (GotoAdvAirshipBtn != null) {
				GotoAdvAirshipBtn.isEnabled = IsAdvAirshipActive();
				GotoAdvAirshipBtnLabel.effectColor = GotoAdvAirshipBtn.isEnabled? ConstButtonColor.labelOutlineEnabledYellow: ConstButtonColor.labelOutlineDisabledYellow;
			}

			if (GotoBoardBtn != null) {
				GotoBoardBtn.isEnabled = !User.Instance.IsVisiting;
				GotoBoardBtnLabel.effectColor = GotoBoardBtn.isEnabled? ConstButtonColor.labelOutlineEnabledYellow: ConstButtonColor.labelOutlineDisabledYellow;
			}

            if (GotoRoadSideBtn != null) {
                // With an unlock level of 6, a level-5 player who is not visiting gets a disabled
                // button, and level 6 enables it because the test is >=.
                int openLevel = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
                GotoRoadSideBtn.isEnabled = !User.Instance.IsVisiting && User.Instance.Info.Level >= openLevel;
                GotoRoadsideBtnLabel.effectColor = GotoRoadSideBtn.isEnabled? Melvator.Util.ConstButtonColor.labelOutlineEnabledYellow: Melvator.Util.ConstButtonColor.labelOutlineDisabledYellow;
            }

			if (GotoStorageSellBtn != null && GotoStorageSellBtnLabel != null) {
                GotoStorageSellBtn.isEnabled = !User.Instance.IsVisiting;
                GotoStorageSellBtnLabel.effectColor = GotoStorageSellBtn.isEnabled? Melvator.Util.ConstButtonColor.labelOutlineEnabledYellow: Melvator.Util.ConstButtonColor.labelOutlineDisabledYellow;
			}
			
			if (GotoMelvatorBtn != null && GotoMelvatorBtnLabel != null) {
				bool existsMelvator = Farm.Farm.Instance.MelvatorManager.Qltons.Count > 0;
				FacilityModel factory;
				// The && short-circuits, so factory.Level is read only when IsFacilityExist
				// reports that the factory exists.
				bool existsFactory = User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out factory) && factory.Level >= 1;
                GotoMelvatorBtn.isEnabled = existsMelvator && !User.Instance.IsVisiting && existsFactory;
                GotoMelvatorBtnLabel.effectColor = GotoMelvatorBtn.isEnabled? Melvator.Util.ConstButtonColor.labelOutlineEnabledYellow: Melvator.Util.ConstButtonColor.labelOutlineDisabledYellow;
			}

			if (HowToEmptyLabel != null) {
				HowToEmptyLabel.text = L.Format("Text.StorageFull.HowToEmpty", L.Facility(warehouseId));
			}

			if (StorageSellLabel != null) {
				StorageSellLabel.text = L.Format("Text.StorageFull.StorageSell", L.Facility(warehouseId));
			}
			
			// Layout is refreshed in a coroutine so it runs after Init returns, once the slots
			// switched on above are active.
			StartCoroutine(ResetPosition());
		}

		/// <summary>
		/// Waits one frame before repositioning the grid, then another before resetting the scroll
		/// view, so the scroll view starts from the grid's new layout.
		/// </summary>
		public IEnumerator ResetPosition()
		{
			yield return null;
			if (Grid != null) {
				Grid.Reposition();	
			}
			yield return null;
			if (ScrollView != null) {
				ScrollView.ResetPosition();
			}
		}

		/// <summary>
		/// Special storage opens its own screen; every other id opens StorageUI in extend-only mode
		/// for this warehouse.
		/// </summary>
		public void OnClickBtn() {
			
			// メインメニューを全て閉じる
			UIManager.Instance.CloseAll();
			
			if (this.warehouseId == Define.SpecialStorageId) {
				UIManager.Instance.Open<StorageSpecialUI>();
			} else {
				Melvator.UI.Large.StorageUI ui = UIManager.Instance.Open<Melvator.UI.Large.StorageUI>();
		        if (ui != null) {
		            ui.ShowExtendOnly(this.warehouseId);
		        }
	        }
	    }
		
		public void Close() {
			UIManager.Instance.Close(this);
		}

        // 依頼NPC
        public void GotoNpc() {

            // The popup closes before the camera moves. If NpcQuestManager is null, the handler
            // only closes the popup.
            this.Close();

            if (Farm.Farm.Instance.NpcQuestManager != null) {
                Melvator.UnityUtils.MainCamera.Instance.MoveTo(Farm.Farm.Instance.NpcQuestManager.transform.position, 1.0f);
            }
        }

        // 掲示板
        public void GotoBoard() {

            this.Close();

            Melvator.UnityUtils.MainCamera.Instance.MoveTo(Farm.Farm.Instance.Board.transform.position, 1.0f);

            // Pressing and then clicking the board's UIFacility makes it act as if the player had
            // tapped it.
            Melvator.Farm.UIFacility uifacility = Farm.Farm.Instance.Board.GetComponent<Melvator.Farm.UIFacility>();
            uifacility.OnPress(true);
            uifacility.OnClick();
        }

        // 露店
        public void GotoRoadsideShop() {

            this.Close();

            GameObject roadsideShop = Farm.Farm.Instance.RoadsideShop;
            if (null == roadsideShop) {
                // 露店を解放
                RoadSideShopUI roadSideShopUI = UIManager.Instance.Open<RoadSideShopUI>();
                if (null != roadSideShopUI) {
                    roadSideShopUI.Show();
                }
            } else {            
                // Otherwise the existing shop is handled like the board: the camera moves to it
                // and a press and click are sent to its UIFacility.
                Melvator.UnityUtils.MainCamera.Instance.MoveTo(roadsideShop.transform.position, 1.0f);

                Melvator.Farm.UIFacility uifacility = roadsideShop.GetComponent<Melvator.Farm.UIFacility>();
                uifacility.OnPress(true);
                uifacility.OnClick();
            }
        }

		// 宇宙航空基地
		public void GotoAdvAirship() {
			
			this.Close();
						
			Melvator.UnityUtils.MainCamera.Instance.MoveTo(Farm.Farm.Instance.AdvManager.AdvDock.transform.position, 1.0f);
			// An airship quest in progress opens the main screen; otherwise the waiting screen
			// opens. AdvQuest is assumed non-null here, and IsAdvAirshipActive disables the button
			// when it is null.
			if (User.Instance.AdvQuest.IsInProgress()) {
				UIManager.Instance.Open<AdvMainUI>();
			} else {
				UIManager.Instance.Open<AdvWaitUI>();
			}
		}

		// 倉庫
		public void GotoStorage() {
            // While visiting, this returns without closing the popup. Unlike OnClickBtn, it opens
            // StorageUI with Show rather than ShowExtendOnly.
            if (User.Instance.IsVisiting || User.Instance.IsVisitingNpc) {
                return;
            }

            this.Close();

			if (this.warehouseId == Define.SpecialStorageId) {
				UIManager.Instance.Open<StorageSpecialUI>();
			} else {
				Melvator.UI.Large.StorageUI ui = UIManager.Instance.Open<Melvator.UI.Large.StorageUI>();
		        if (ui != null) {
		            ui.Show(this.warehouseId);
		        }
	        }
        }

		// クローン工房
		public void GotoMelvator() {
            // Same visiting guard as GotoStorage; the popup stays open when it returns early.
            if (User.Instance.IsVisiting || User.Instance.IsVisitingNpc) {
                return;
            }

            this.Close();
            
			MelvatorListUI ui = UIManager.Instance.Open<MelvatorListUI>();
	        if (ui != null) {
	            ui.Show();
			}
		}

		/// <summary>
		/// Checks are tried in order and the first failure returns false: with an unlock level of
		/// 14, a level-13 player fails before the dock repair or the quest is checked.
		/// </summary>
		private bool IsAdvAirshipActive() {
			if (User.Instance.IsVisiting) {
				return false;
			}
			
			int openLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
			if (User.Instance.Info.Level < openLevel) {
				return false;
			}

			if (!User.Instance.AdvDockRepiarIsComplete) {
				return false;
			}
			
			if (User.Instance.AdvQuest == null) {
				return false;
			}
			
			return true;
		}
	}
}
