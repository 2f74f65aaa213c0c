/*
 * Static UI helpers for farm flows: warning and confirm popups for scarce materials and full
 * storage, facility purchase, camera moves to whatever produces an item, quitting, and storage and
 * unlock checks. TryBuyFacility branches on the ResultType from User.Instance.CheckBuyFacility.
 * Depending on that result it opens a purchase or shop popup, calls okCallback or failCallback at
 * once, or parks both callbacks in static fields until a confirm popup answers. MoveToFacility
 * resolves an id to a placed facility's Transform, mostly through GetMoveTarget, moves the main
 * camera there and can hand the result to ShowIndicator. Most lookups go through the ConstData,
 * User and Farm singletons.
 */
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Data;
using Melvator.Model;
using Melvator.UnityUtils;
using System.Collections.Generic;
using System.Linq;


namespace Melvator.Util
{
	public static class CommonHelper
	{
        /// <summary>
        /// 재료 부족시 소비 호출
        /// </summary>
        public static void ShowLastUse(string vegetableId, EventDelegate callback)
        {
            ResourcesWarningUI ui = UIManager.Instance.Open<ResourcesWarningUI>();
            if (ui != null)
            {
                ui.Show(callback);
            }
        }

        /// <summary>
        /// 재료 평가 적용을 계산하지 않은 채 최종 호출
        /// </summary>
        public static void ShowLastUseConfirmed(string vegetableId, EventDelegate callback)
        {
            // Both texts come from fixed localization keys, so the message is the same for every
            // vegetable.
            string title = L.Get("Title.UseLast.Result");
            string content = L.Get("Confirm.UseLast.High.Result");
            CommonUI.ShowOnlyPositive(title, content, callback);
        }


        // -----------------------------
        // 공통
        // -----------------------------
        public static void ShowStorageExpansion(string warehouseId)
        {
            // The expansion popup opens directly only for a non-special warehouse that
            // CheckExpandableStorage accepts, meaning the player holds every upgrade material. For
            // example, a Storage warehouse with enough materials opens StorageUI, while the same
            // warehouse lacking one material falls through to the alert below.
            if (warehouseId != Define.SpecialStorageId && CheckExpandableStorage(warehouseId))
            {
                StorageUI expansionUI = UIManager.Instance.Open<StorageUI>();
                if (null != expansionUI)
                {
                    expansionUI.Show(warehouseId);

                    // 특산품으로 확장 시, 원하는 확장성 팝업으로 넘어가도록.
                    expansionUI.OnBtn();
                }
                // Returning here keeps the "storage full" alert from opening too, even when
                // StorageUI could not be opened.
                return;
            }

            string title = L.Format("Title.StorageFull", L.Facility(warehouseId));
            string content;
            string button;

            // The special storage gets premium text and button keys; every other warehouse gets
            // the regular ones.
            if (warehouseId == Define.SpecialStorageId)
            {
                content = L.Format("Text.StorageFull.Premium", L.Facility(warehouseId));
                button = L.Get("Btn.StorageExpansion.Premium");
            }

            else
            {
                content = L.Format("Text.StorageFull", L.Facility(warehouseId));
                button = L.Get("Btn.StorageExpansion");
            }
            
            
            AlertStorageExpandUI popup = UIManager.Instance.Open<AlertStorageExpandUI>();
            if (popup != null)
                popup.Init(warehouseId, title, content, button);
        }

        private static BuyResourceUI.CallbackDelegate tryBuyFacilityOkCallback;
        private static BuyResourceUI.CallbackDelegate tryBuyFacilityFailCallback;

        public static void TryBuyFacility(string dataId, BuyResourceUI.CallbackDelegate okCallback, BuyResourceUI.CallbackDelegate failCallback)
        {
            HashSet<CurrencyType> missingCurrencies;
            Dictionary<string, int> missingResources;
            FacilityData facilityData = ConstData.Instance.Facility[dataId];
            // CheckBuyFacility fills missingCurrencies and missingResources, and its result alone
            // picks the branch below.
            ResultType resultType = User.Instance.CheckBuyFacility(dataId, out missingCurrencies, out missingResources);
            switch (resultType)
            {
                // Both shortages open the same buy popup listing missingResources, which keeps
                // okCallback and failCallback to report the outcome later.
                case ResultType.NotEnoughMelvatorPoint:
                case ResultType.NotEnoughCurrency:
                    BuyResourceUI buyUI = UIManager.Instance.Open<BuyResourceUI>();
                    if (buyUI != null)
                    {
                        buyUI.Show(missingResources, string.Empty, "Farm.Facility");
                        buyUI.SetInfo(dataId, okCallback, failCallback);
                    }
                    return;

                case ResultType.NotEnoughGameMoney: //게임머니 부족의 경우에도 구매 창을 통해 얻을 수 있도록 함.
                    // The game money needed is the first value in missingResources, or 0 when it
                    // is empty. Second-track factories use BuySpecialFacilityUI, and every other
                    // facility uses BuyResourceUI with a fixed item id and this amount.
                    int getGameMoney = missingResources.Values.FirstOrDefault();
                    if (facilityData.Type == FacilityType.Factory && facilityData.Track == FactoryTrackType.Second)
                    {
                        BuySpecialFacilityUI specialUI = UIManager.Instance.Open<BuySpecialFacilityUI>();
                        if(specialUI != null)
                        {
                            specialUI.BuyResourceInit(dataId, okCallback, failCallback, getGameMoney);
                        }
                    }
                    else
                    {
                        BuyResourceUI buyTempUI = UIManager.Instance.Open<BuyResourceUI>();
                        if (buyTempUI != null)
                        {
                            buyTempUI.Show("10100000", getGameMoney, "Farm.Facility");
                            buyTempUI.SetInfo(dataId, okCallback, failCallback);
                        }
                    }
                    return;


                case ResultType.NotEnoughCash:
                    // failCallback runs right away, before the cash shop opens, so the caller
                    // learns of the failure synchronously.
                    failCallback(dataId);
                    CashShopUI.OpenCashShop(null, "facility_buy");
                    return;

                case ResultType.NotEnoughGreenPoint:
                    // As with cash, failure is reported first and then the DP confirm popup opens
                    // for this facility.
                    failCallback(dataId);
                    DPConfirmUI dpui = UIManager.Instance.Open<DPConfirmUI>();
                    if (dpui != null)
                    {
                        dpui.Init(dataId);
                    }
                    return;

                case ResultType.OK:
                    // After GameMoney is dropped, noMissing is true only when no other currency is
                    // left in the set; that decides between a confirm popup and buying at once.
                    missingCurrencies.Remove(CurrencyType.GameMoney);
                    bool noMissing = missingCurrencies.Count <= 0;
                    EditModeMgr mgr = Farm.Farm.Instance.EditModeMgr;
                    // Order matters here: continuous land placement in edit mode is checked first,
                    // then special storage, second-track factory, landmark deco, any remaining
                    // currency, and finally a plain okCallback.
                    if (mgr.IsOnEditMode() && mgr.FloorMode.isContinueLandMode)
                    {
                        // With the purchase flag set, continuous placement buys without asking
                        // again.
                        if (mgr.FloorMode.isContinueLandModeWithPurchase)
                        {
                            okCallback(dataId);
                        }
                        else
                        {
                            // EventDelegate here takes a parameterless method, so the callbacks
                            // are kept in static fields for the wrapper methods below. A second
                            // purchase attempt before the popup is answered overwrites them.
                            tryBuyFacilityOkCallback = okCallback;
                            tryBuyFacilityFailCallback = failCallback;
                            ConfirmUI confirm = UIManager.Instance.Open<ConfirmUI>();
                            confirm.Text = L.Get("Gacha.Buy.Confirm");
                            confirm.okCallback = new EventDelegate(TryBuyFacilityOkCallback);
                            confirm.cancelCallback = new EventDelegate(TryBuyFacilityFailCallback);
                        }
                    }
                    else if (Define.SpecialStorageId == dataId)
                    {   //특산품 창고 구매
                        tryBuyFacilityOkCallback = okCallback;
                        tryBuyFacilityFailCallback = failCallback;
                        AlertSpecialStorageUI confirm = UIManager.Instance.Open<AlertSpecialStorageUI>();
                        if (confirm != null)
                        {
                            confirm.OkCallback = new EventDelegate(TryBuyFacilityOkCallback);
                            confirm.CancelCallback = new EventDelegate(TryBuyFacilityFailCallback);
                        }
                    }
                    else if(facilityData.Type == FacilityType.Factory && facilityData.Track == FactoryTrackType.Second)
                    {   //가공시설 세트2 구매
                        tryBuyFacilityOkCallback = okCallback;
                        tryBuyFacilityFailCallback = failCallback;
                        BuySpecialFacilityUI confirm = UIManager.Instance.Open<BuySpecialFacilityUI>();
                        if(confirm != null)
                        {
                            confirm.OkCallback = new EventDelegate(TryBuyFacilityOkCallback);
                            confirm.CancelCallback = new EventDelegate(TryBuyFacilityFailCallback);
                        }
                    }
                    else if (facilityData.Type == FacilityType.Deco && facilityData.DecoType == DecoType.Landmark)
                    {
                        // The landmark popup receives the callbacks directly and does not use the
                        // static fields.
                        LandmarkInfoUI ui = UIManager.Instance.Open<LandmarkInfoUI>();
                        ui.InitBuy(dataId, okCallback, failCallback);
                    }
                    else if (!noMissing)
                    {
                        tryBuyFacilityOkCallback = okCallback;
                        tryBuyFacilityFailCallback = failCallback;
                        ConfirmUI confirm = UIManager.Instance.Open<ConfirmUI>();
                        confirm.Text = L.Get("Gacha.Buy.Confirm");
                        confirm.okCallback = new EventDelegate(TryBuyFacilityOkCallback);
                        confirm.cancelCallback = new EventDelegate(TryBuyFacilityFailCallback);
                    }
                    else
                    {
                        okCallback(dataId);
                    }
                    return;

                default:
                    // Any other result shows a floating message for that ResultType and reports
                    // failure.
                    FloatingMessage.Create(resultType);
                    failCallback(dataId);
                    return;
            }
        }
        /// <summary>
        /// These wrappers pass string.Empty, not the facility id, so callbacks reached through a
        /// confirm popup cannot rely on their argument.
        /// </summary>
        private static void TryBuyFacilityOkCallback()
        {
            tryBuyFacilityOkCallback(string.Empty);
        }
        private static void TryBuyFacilityFailCallback()
        {
            tryBuyFacilityFailCallback(string.Empty);
        }

		/// <summary>
		/// When target is null the camera stays put. If an indicator is also requested,
		/// ShowIndicator gets no item and destroys the object it creates.
		/// </summary>
		public static void MoveToFacility(UnityEngine.Transform target, bool isShowIndicator = false)
		{
			if (target != null)
				UnityUtils.MainCamera.Instance.MoveTo(target.position, 1.6f);

			if (isShowIndicator)
				ShowIndicator(null, target);
		}

		public static void MoveToFacility(string id, bool isShowIndicator = false)
		{
			// An empty id returns before any UI is closed.
			if (string.IsNullOrEmpty(id))
				return;

			UnityEngine.Transform target = null;
			
			// All UI closes before the id is resolved, so even an id that resolves to nothing
			// leaves the screen cleared.
			UIManager.Instance.CloseAll();
			
			ItemData itemData = null;
			// An id missing from the item table is treated as a facility data id, and the first
			// placed facility with that DataId is targeted; if none is placed, nothing happens.
			if (!ConstData.Instance.Item.TryGetValue(id, out itemData))
			{
				Facility facility = Farm.Farm.Instance.Terrain.Facilities.Select(pair => pair.Value).Where(x => x.DataId == id).FirstOrDefault();
				if (facility == null) return;

				target = facility.transform;
			}
			else
			{
				switch (itemData.Type)
				{
					case ItemType.Fruit:
						target = GetMoveTarget(itemData, ShopType.FruitTree);
						break;

					case ItemType.Product:
						target = GetMoveTarget(itemData, ShopType.FacilitySpecial);
						break;

					case ItemType.LivestockProduct:
						target = GetMoveTarget(itemData, ShopType.Livestock);
						break;

					case ItemType.Vegetable:
					case ItemType.LivestockFeed:
					case ItemType.Food:
						// Vegetable, feed and food items made by the fish farm send the player to
						// the livestock shop when none is placed; other such items go to the
						// regular facility shop.
						if (itemData.FacilityId == Define.FishFarmId)
						{
							target = GetMoveTarget(itemData, ShopType.Livestock);
						}
						else
						{
							target = GetMoveTarget(itemData, ShopType.Facility);
						}
						break;
					case ItemType.StorageExpansionMaterial:
					case ItemType.LandExpansionMaterial:
					case ItemType.Logging:
						// Expansion materials and logging only open an info popup, with no camera
						// move or indicator.
						ExtendMaterialInfoUI ui = UIManager.Instance.Open<ExtendMaterialInfoUI>();
						return;

					case ItemType.Jewel:
						FacilityModel facilityModel;

						bool isMineExist = User.Instance.IsFacilityExist(Define.MineId, out facilityModel);
						bool isMineRepaired = false;
						// A mine counts as repaired only at level 1 or above. A missing mine or
						// one at level 0 shows a repair message and stops.
						if (isMineExist && facilityModel.Level >= 1)
						{
							isMineRepaired = true;
						}


						if (isMineRepaired == false)
						{
							FloatingMessage.Create(L.Get("Mine.Repair"));
							return;
						}
						Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MineId).FirstOrDefault();
						if (facility != null)
						{
							target = facility.transform;
						}
						break;
					case ItemType.Melvator:
						// Melvator items open their shop and return before any camera move.
						FarmUI.Instance.bottom.ShowShop(ShopType.Melvator);
						return;

					default:
						return;
				}
			}

			if (target != null)
			{
				UnityUtils.MainCamera.Instance.MoveTo(target.position, 1.6f);
			}

			if (isShowIndicator)
				ShowIndicator(itemData, target);
		}

		private static UnityEngine.Transform GetMoveTarget(ItemData itemData, ShopType shopType)
		{
			string mappedItemFacilityId = string.Empty;
			// Only special products also match the facility that makes their mapped item. For
			// every other shop type, mappedItemFacilityId stays empty and matching goes by
			// itemData.FacilityId.
			if (shopType == ShopType.FacilitySpecial)
			{
				string mappedItemId = ItemMappingData.FindByMappedId(itemData.Id);
				mappedItemFacilityId = string.IsNullOrEmpty(mappedItemId) ? string.Empty : ConstData.Instance.Item[mappedItemId].FacilityId;
			}
			var facilities = Farm.Farm.Instance.Terrain.Facilities.Select(pair => pair.Value)
				.Where(x => x.DataId == itemData.FacilityId || x.DataId == mappedItemFacilityId);
			// If nothing matching is placed, the shop for that category opens and null tells the
			// caller there is no camera target.
			if (facilities == null || facilities.Count() == 0)
			{
				FarmUI.Instance.bottom.ShowShop(shopType);
				return null;
			}

			// For vegetables, a field holding this crop fully grown is preferred; otherwise the
			// first matching facility is used.
			if (itemData.Type == ItemType.Vegetable)
			{
				var fields = facilities.Select(obj => obj.GetComponent<Field>());
				var target = fields.Where(x => x.CropId == itemData.Id && x.CropLevel == GrowStep.Finish).FirstOrDefault();
				if (target != null)
				{
					return target.transform;
				}
			}


			return facilities.FirstOrDefault().transform;
		}

		private static void ShowIndicator(ItemData itemData, UnityEngine.Transform target)
		{
			UIRoot uiRoot = StaticObjects.UIRoot;
			if (null == uiRoot)
				return;

			var path = "UI/Prefab/UI/PointFacilityIndicator.prefab";
            var prefab = Assets.Load<UnityEngine.GameObject>(path);
			// The indicator is created under the UI root before the target is known, so the path
			// with neither target nor item has to destroy it.
			UnityEngine.GameObject obj = NGUITools.AddChild(uiRoot.gameObject, prefab);
			PointFacilityIndicator indicator = obj.GetComponent<PointFacilityIndicator>();

			if (target == null)
			{
				if (itemData == null)
				{
					UnityEngine.Object.Destroy(obj);
					return;
				}

				// Melvator items point into the big shop list, and everything else uses the normal
				// list.
				ScrollList list = itemData.Type == ItemType.Melvator ? FarmUI.Instance.bottom.shop.ListBig : FarmUI.Instance.bottom.shop.list;
				string facilityId = itemData.FacilityId;
				FacilityData facilityData;

				if (ConstData.Instance.Facility.TryGetValue(itemData.FacilityId, out facilityData))
				{
					// For a livestock facility whose first string parameter names a facility the
					// user does not own yet, the indicator points at that facility instead. For
					// example, a barn whose StrParams[0] is not owned highlights StrParams[0] in
					// the shop.
					if (facilityData.Type == FacilityType.Livestock
						&& facilityData.StrParams != null
						&& facilityData.StrParams.Count > 0
						&& !User.Instance.IsFacilityExist(facilityData.StrParams[0]))
					{
						facilityId = facilityData.StrParams[0];
					}
				}
				indicator.ShowInUI(facilityId, list);
			}
			else
			{
				// The indicator is told it is a vegetable when the target object carries the field
				// id as its name or the item is a vegetable.
				bool isVegetable = target.name == Define.FieldId || (itemData != null && itemData.Type == ItemType.Vegetable);
				indicator.Init(target.gameObject, 1.6f, isVegetable);
			}
		}
		public static void ShowObjectTeaser(string dataId, int unlockLevel, string filename)
		{
			PopupTeaserUI ui = UIManager.Instance.Open<PopupTeaserUI>();
			if (ui != null)
			{
				ui.Init(dataId, unlockLevel, filename);
			}
		}

		public static void Quit()
		{
			if (GameSettings.IsNoticeEtc)
			{
				// The interval and variant count fall back to 3600 and 3 when the settings are
				// absent. One is added to the random draw so keys start at Push.Emotion.1.
				int interval = Data.SettingData.GetSettingValueAsInteger("PushEmotionTime", 3600);
				int count = Data.SettingData.GetSettingValueAsInteger("PushEmotionCount", 3);
				int emotionIndex = RandomHelper.Instance.Next(0, count) + 1;

				LocalPushNotification.TryReserveOnlyOnePush(Define.PushEtcEmotionId, L.Get(string.Format("Push.Emotion.{0}", emotionIndex)), interval);
			}
			// With lazy loading on, quitting waits for the screenshot to be saved, since
			// QuitCallback is passed as its completion callback; otherwise the app quits at once.
			if (SystemOption.FarmLazyLoading)
			{
				var preset = ScreenshotUI.PresetEntire;
				ScreenshotManager.Instance.SaveScreenshotForLoad(preset, QuitCallback);
			}
			else
			{
				QuitCallback();
			}
		}

		private static void QuitCallback()
		{
			UnityEngine.Application.Quit();
		}

		public static bool CheckExpandableStorage(string warehouseId)
		{
			// Only the Melvator house and the regular storage can ever be expanded here.
			if (warehouseId != Define.MelvatorHouseId && warehouseId != Define.StorageId)
				return false;

			var info = User.Instance.Warehouse[warehouseId];
			// The setting row must match both the warehouse and its current level; with no row,
			// expansion is refused.
			var warehouseSetting = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == info.Level);

			if (warehouseSetting == null)
				return false;

			// Every upgrade material must be held in at least its required count. Example: ids [A,
			// B] with counts [2, 1] and holdings A=3, B=0 fails at B. A counts list shorter than
			// the ids list also fails, and an empty ids list passes.
			for (int i = 0; i < warehouseSetting.UpgradeMaterialIds.Count; ++i)
			{
				if (warehouseSetting.UpgradeMaterialCount.Count <= i)
					return false;

				var haveCount = User.Instance.GetItemCount(warehouseSetting.UpgradeMaterialIds[i]);
				if (haveCount < warehouseSetting.UpgradeMaterialCount[i])
					return false;
			}

			return true;
		}

		public static int GetUnlockLevel(string dataId)
		{
			FacilityData data;
			// The unlock level is read from IntParams[1]. An unknown facility or fewer than two
			// int parameters returns the fallback 999.
			if (!ConstData.Instance.Facility.TryGetValue(dataId, out data) ||
				data.IntParams == null || data.IntParams.Count < 2)
				return 999;

			return data.IntParams[1];
		}
	}
}
