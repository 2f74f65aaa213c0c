/*
 * Runs a farm production building. A coroutine polls the facility model once a second to drive
 * progress, animations and a floating list of finished goods, and the building reacts to taps and
 * menu drags. A tap either collects finished goods, after checking for storage room, or opens the
 * product menu and slot. Dropping a menu item runs slot, material and last-use checks and then
 * sends a produce request. Each server reply reloads Model from User.Instance and then either
 * restarts polling or reschedules completion notifications. Premium instant completion is attached
 * to the slot only once the server has confirmed a produce request that started from an empty
 * queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Melvator.Action;
using Melvator.Analytics;
using Melvator.Data;
using Melvator.Effect;
using Melvator.GameAction.Factory;
using Melvator.GameEvent;
using Melvator.Log;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.UnityUtils;

using Types = Melvator.Types;
using Timer = Melvator.Util.Timer;

namespace Melvator.Farm {
	public class Factory : Facility {
		/// <summary>
		/// Collected from children in Start; it stays null until then, and the State setter skips
		/// animation while it is null or empty.
		/// </summary>
		private Animator[] animators = null;

		// 생산 아이템목록 UI
		private FloatingProductList listUI = null;

		// 생산 아이템 미리보기
		private string previewId = null;

		// 생산물
		private Transform plate = null;

		// 메시지
		private bool isFloatingMessage = false;

		// 생산 하려는 아이템 ID
		private string produceItemId = null;

		// 생산 하려는 아이템의 마지막 보유 재료 ID
		private string vegetableIdNoRemain = string.Empty;

		/// <summary>
		/// Last state pushed to the animators; it only filters repeat assignments in the setter and
		/// is not what the getter returns.
		/// </summary>
		private FacilityState state = FacilityState.Disabled;

		/// <summary>
		/// Set when a produce request starts on an empty queue; while it is set, ShowSlot leaves
		/// the instant-complete handler off until ServerReadyCallback clears it.
		/// </summary>
		private bool waitServerProduce = false;

		/// <summary>
		/// Name of the polling coroutine, which is started by string so the same name refers to the
		/// Producing method.
		/// </summary>
		private const string CoroutineProducing = "Producing";

		public FacilityState State {
			get {
				// The getter always recomputes from the model, so it can differ from the cached
				// field used by the setter.
				return Model.GetFactoryState(User.Instance);
			}
			set {
				// Equal assignments are ignored, so the polling loop can set the same state every
				// second without restarting clips.
				if(state == value) {
					return;
				}
				state = value;
				if(animators == null || animators.Length == 0) {
					return;
				}
				string animName = string.Empty;
				switch(value) {
					case FacilityState.InProgress:
						animName = string.Format("Produce_{0}", DataId);
						break;
					default:
						animName = string.Format("Wait_{0}", DataId);
						break;
				}
				foreach(var animator in animators) {
					if(animator == null)
						continue;
					// Only animators whose names begin with these prefixes receive the Produce_ or
					// Wait_ clip for this DataId; other child animators are left alone.
					if(!animator.name.StartsWith("Facilities") && !animator.name.StartsWith("melvator"))
						continue;
					// Layer -1 plays the first state with that name, and a fixed time of 0
					// restarts the clip from its start.
					animator.PlayInFixedTime(animName, -1, 0f);
				}
			}
		}

		private void Start() {
			animators = GetComponentsInChildren<Animator>();
			plate = transform.Find("Plate");
			if(plate == null) {
				// Without a Plate child, the list UI and gather effects attach to the building
				// itself.
				plate = transform;
			}
			var prefab = Assets.Load<GameObject>("UI/Prefab/UI/FloatingProductList.prefab");
			var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			listUI = go.GetComponent<FloatingProductList>();
			listUI.Show(plate.gameObject);
			// Must run after animators are cached, because SetInfo assigns State and the setter
			// needs them.
			SetInfo();
		}

		public void SetInfo() {
			// Resetting the cache to Disabled makes the next State assignment differ, so the
			// animation is always reapplied even if the real state is unchanged.
			state = FacilityState.Disabled;
			isFloatingMessage = false;
			// Build
			if(Model.GetBuildState() == FacilityState.Idle) {
				if(workingBox != null) {
					workingBox = null;
				}
				BuildState = FacilityState.Idle;
			}
			if(User.Instance.IsVisiting) {
				// Visitors get a single snapshot instead of the one-second polling loop.
				StopAllCoroutines();
				int remains = 0;
				int completedCount = Model.GetCompletedCount(User.Instance, out remains);
				int totalCount = Model.Producing.Count;
				// For example, 2 finished out of 3 queued gives InProgress, and 3 of 3 gives
				// Complete; an empty queue (0 of 0) also counts as Complete.
				State = (completedCount < totalCount) ? FacilityState.InProgress : FacilityState.Complete;
				if(null != Indicator) {
					GameObject.Destroy(Indicator.gameObject);
				}
			}
			else {
				StartCoroutine(CoroutineProducing);
			}
		}

		private void OnDestroy() {
			if(null != listUI) {
				GameObject.Destroy(listUI.gameObject);
			}
		}

		public void OnClickFromSRareDeco() {
			OnClick();
		}

		private void OnClick() {
			if(waitServerBuy)
				return;

			if(Farm.Instance.EditModeMgr.IsOnEditMode()) {
				base.OnClick();
				return;
			}
			if(IsFloating)
				return;

			// The click sound plays before the visiting check, so visitors hear it but nothing
			// else happens.
			PlaySoundByClick();
			if(User.Instance.IsVisiting)
				return;

			if(BuildState != FacilityState.Idle) {
				MainCamera.Instance.MoveCamera(gameObject.transform.position, Types.FloatingType.Menu, false);

				if(BuildState == FacilityState.Complete) {
					Activate();
					return;
				}
				if(BuildState == FacilityState.InProgress) {
					// Execution falls through to the check below, which returns because the build
					// is still not Idle.
					ShowProgress();
				}
			}

			if(BuildState != FacilityState.Idle)
				return;

			FacilityState state = Model.GetFactoryState(User.Instance);
			// Complete here means every queued product is finished, and that is the only case that
			// collects instead of opening the menu.
			if(state == FacilityState.Complete) {
				MainCamera.Instance.IsGather = true;
				Gather();
			}
			else {
				MainCamera.Instance.IsGather = false;
				ShowProduceMenu();
				ShowSlot();
				if(null != listUI) {
					listUI.Refresh(null);
				}
			}
		}

		private void OnMenuDragOver(string itemId) {
			FloatingMenu menu = FloatingUI.Instance.menu;
			// Drag events reach every factory, so each one ignores drags while the menu is bound
			// to another ObjectId.
			if(!menu.IsTarget(ObjectId)) {
				return;
			}
			// The dragged item is shown in the slot as a preview until the drag leaves or ends.
			previewId = itemId;
			if(HasFloatingUI) {
				FloatingUI.Instance.slot.Refresh(previewId);
			}
		}

		private void OnMenuDragOut(string itemId) {
			FloatingMenu menu = FloatingUI.Instance.menu;
			if(!menu.IsTarget(ObjectId)) {
				return;
			}
			previewId = null;
			if(HasFloatingUI) {
				FloatingUI.Instance.slot.Refresh(previewId);
			}
		}

		private void OnMenuDragEnd(string itemId) {
			if(!HasFloatingUI)
				return;

			FloatingMenu menu = FloatingUI.Instance.menu;
			if(!menu.IsTarget(ObjectId)) {
				return;
			}

			previewId = null;
			// A false result means a popup took over; those popups resume production through
			// Produce or OnLastUseOk.
			var isOk = CheckAndShowPopup(itemId);
			if(isOk) {
				StartCoroutine(StartProduce(itemId));
			}
		}

		/// <summary>
		/// 생산 메뉴 표시
		/// </summary>
		private void ShowProduceMenu() {
			var itemStore = ConstData.Instance.Item;
			var itemList = itemStore.FindIndex("FacilityId", DataId);
            // Orders items by UnlockLevel and then by Id; for example, levels 3, 1, 1 with Ids b,
            // c, a become a, c, b.
            itemList.Sort((x, y) => {
                if(itemStore[x].UnlockLevel == itemStore[y].UnlockLevel) {
                    return itemStore[x].Id.CompareTo(itemStore[y].Id);
                }
                return itemStore[x].UnlockLevel.CompareTo(itemStore[y].UnlockLevel);
            });

			FloatingUI.Instance.menu.Show(this, ObjectId, itemList);
		}

		/// <summary>
		/// 슬롯 표시
		/// </summary>
		private void ShowSlot() {
			HasFloatingUI = true;
			var slot = FloatingUI.Instance.slot;
			slot.Show(gameObject, ObjectId);
			// While the first produce request is still pending, the instant-complete handler is
			// left unset so it cannot act on a queue the server has not confirmed.
			if(waitServerProduce == false) {
				slot.OnInstantComplete = new EventDelegate(OnInstantComplete);
			}

			// An empty queue clears the timer and the bar; otherwise both follow the item
			// currently in production.
			if(Model.Producing.Count == 0) {
                slot.Time = 0;
				slot.progressbar.value = 0.0f;
			}
			else {
				var itemData = ConstData.Instance.Item;
                ItemData data;
				if(itemData.TryGetValue(Model.Producing[0], out data)) {
					int remains = 0;
					Model.GetCompletedCount(User.Instance, out remains);
					slot.Time = remains;
					SlotItemProgressBarUpdate(remains);
				}
			}

			slot.SetInterruptCallback(HideSlot);
		}

		/// <summary>
		/// 슬롯 숨김
		/// </summary>
		private void HideSlot() {
			if(!HasFloatingUI)
				return;

			HasFloatingUI = false;
			FloatingUI.Instance.slot.Hide();
		}

		// 요구재료등 부족시 팝업 표시, 표시된 경우 false 리턴, 생산 가능은 true 리턴
		private bool CheckAndShowPopup(string itemId) {
			if(BuildState != FacilityState.Idle) {
				return false;
			}

			int completed = Model.GetCompletedCount(User.Instance);
			// Counts unfinished entries, since finished goods that are not yet collected still sit
			// in Producing.
			int remains = Model.Producing.Count - completed;

			var slotCount = Model.SlotCount;
			if(Model.UpgradeInfo != null) {
				// Capacity is the base slots plus the upgrade bonus; for example, 3 slots plus an
				// IncreaseSlot effect of 1 gives 4.
				slotCount = slotCount + Model.UpgradeInfo.GetUpgradeEffect(Types.FacilityUpgradeType.IncreaseSlot);
			}

			// 슬롯이 부족한 경우
			if(remains >= slotCount && Model.DisposableSlotCount <= 0) {
				FloatingMessage.Create(Types.ResultType.NotEnoughCapacity);
				return false;
			}

			ItemData data;
			if(!ConstData.Instance.Item.TryGetValue(itemId, out data)) {
				FloatingMessage.Create(Types.ResultType.NotExistsData);
				return false;
			}

			// 재료 부족한 경우
			if(!User.Instance.CheckMaterials(data.Materials)) {
				// Collects each shortfall as required minus owned, checking currency ids against
				// the wallet and other ids against inventory; needing 5 while owning 2 records 3.
				var remainmaterials = new Dictionary<string, int>();
				foreach(var material in data.Materials) {
					if(ConstData.Instance.Currency.ContainsKey(material.DataId)) {
						int has = User.Instance.GetCurrency(material.DataId);
						if(has < material.Count) {
							remainmaterials.Add(material.DataId, (material.Count - has));
						}
					}
					else {
						int has = User.Instance.GetItemCount(material.DataId);
						if(has < material.Count) {
							remainmaterials.Add(material.DataId, (material.Count - has));
						}
					}
				}

				// A shortfall in only this one id opens BuyGameMoneyUI, and any other combination
				// opens BuyResourceUI; both call Produce with the item id after a successful
				// purchase.
				if(remainmaterials.Count == 1 && remainmaterials.ContainsKey("10100000")) {
					BuyGameMoneyUI buyUI = UIManager.Instance.Open<BuyGameMoneyUI>();
					if(buyUI != null) {
						string funnelModel = "Produce." + itemId;
						buyUI.SetSuccessCallback(Produce, itemId);
						buyUI.Show(remainmaterials, funnelModel);
					}
				}
				else {
					BuyResourceUI buyUI = UIManager.Instance.Open<BuyResourceUI>();
					if(buyUI != null) {
						buyUI.SetInfo(itemId, Produce);
						buyUI.Show(remainmaterials, string.Empty, string.Empty);
					}
				}
				return false;
			}

			// Stored before the last-use check so that OnLastUseOk can restart production for the
			// same item after the player confirms.
			produceItemId = itemId;
			vegetableIdNoRemain = string.Empty;
			// CheckWillRemain returns false when the recipe would use up a material completely,
			// and the id of that material is passed to the confirmation dialog.
			if(!User.Instance.CheckWillRemain(data.Materials, true, out vegetableIdNoRemain)) {
				CommonHelper.ShowLastUse(vegetableIdNoRemain, new EventDelegate(OnLastUseOk));
				return false;
			}

			return true;
		}

        public void Produce(string itemId) {
            StartCoroutine(StartProduce(itemId));
        }

		public void OnLastUseOk() {
			StartCoroutine(StartProduce(produceItemId));
		}

		// 아이템을 생산한다
		private IEnumerator StartProduce(string itemId) {
			var data = ConstData.Instance.Item[itemId];
			// The materials are passed to DropItem.SpendMaterials before the server request is
			// sent.
			DropItem.SpendMaterials(data.Materials, gameObject);

			if(Model.Producing.Count == 0) {
				waitServerProduce = true;
			}

			var action = new FactoryProduceAction(User.Instance.Context, ObjectId, itemId);
			action.GameObject = gameObject;
			var helper = new ActionHelper<ResponseBase>(action);

			if(waitServerProduce) {
				helper.ServerCallback = ServerReadyCallback;
			}

			// Model Update 이후 게임에서 사용하기 전에 서버에 결과를 확인해서 응답이 실패인 경우
			// 에러 메시지 표시및 sync를 진행한다.
			Func<ResponseBase, bool> onResult = (response) => {
				// 모델에서 값을 가져온다.
				Model = User.Instance.Facility[ObjectId];

				ShowProduceMenu();
				ShowSlot();

				int newRemains = 0;
				int newCompleted = Model.GetCompletedCount(User.Instance, out newRemains);
				int newTotalCount = Model.Producing.Count;
				int newSum = 0;
				if((newTotalCount - newCompleted) > 1) {
					// For example, with 3 queued, none finished, 50 seconds left on the current
					// item and 60 seconds per item, Skip(1).Take(1) adds 60, so newSum is 110;
					// with one unfinished item or none it stays 0.
					newSum = newRemains + Enumerable.Sum(Model.Producing.Skip(newCompleted + 1).Take(newTotalCount - newCompleted - 2), x => Model.CalcProductionTime(User.Instance, x));
				}

				// The notification is scheduled only when the player enabled factory notices and
				// Data.Track is 0.
				if(GameSettings.IsNoticeFactoryItem && Data.Track == 0) {
					LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, newSum);
				}

				StartCoroutine(CoroutineProducing);
				return true;
			};            


			Func<ResponseBase, bool> onError = (ResponseBase response) => {
				if(response.Result == Types.ResultType.NotEnoughSlotCapacity) {
					// A slot-capacity rejection triggers a reconnect instead of showing a message.
					Farm.Instance.Reconnect();
					return true;
				}
				FloatingMessage.Create(helper.Response.Result, gameObject);
				return false;//오류 팝업이 뜨므로 아무것도 하지 않는다.							
			}; 
			yield return helper.StartCoroutine(onResult, onError);
		}

		private void ServerReadyCallback(ResponseBase response) {
			if(response.IsError()) {
				return;
			}

			waitServerProduce = false;

			// 풍선은 슬롯이 표시되는 상황에서 처리한다..
			if(HasFloatingUI && Model.Producing.Count > 0) {
				var slot = FloatingUI.Instance.slot;
				slot.OnInstantComplete = new EventDelegate(OnInstantComplete);
			}
		}

		/// <summary>
		/// 생산 관리
		/// </summary>
		private IEnumerator Producing() {
			// Draws the list once before the loop, because prevCompletedCount starts at 0 and the
			// loop redraws only when the count changes.
			listUI.Refresh(Model.GetCompletedItems(User.Instance));
			int prevCompletedCount = 0;
			while(true) {
				int remains = 0;
				int completedCount = Model.GetCompletedCount(User.Instance, out remains);
				if(HasFloatingUI) {
					FloatingUI.Instance.slot.Time = remains;
					// 슬롯 아이템별 처리 완료 프로그레스바 update
					SlotItemProgressBarUpdate(remains);
					// The slot contents are redrawn only when an item finishes, while the timer
					// and bar update every tick.
					if(prevCompletedCount != completedCount) {
						FloatingUI.Instance.slot.Refresh(previewId);
					}
				}
				if(prevCompletedCount != completedCount) {
					listUI.Refresh(Model.GetCompletedItems(User.Instance));
				}
				prevCompletedCount = completedCount;
				int totalCount = Model.Producing.Count;
				if(completedCount < totalCount) {
					State = FacilityState.InProgress;
					yield return new WaitForSeconds(1.0f);
				}
				else {
					State = FacilityState.Complete;
					// The loop ends once everything is finished; a later produce reply starts it
					// again.
					break;
				}
			}
		}

		private void Gather() {
			StartCoroutine(OnGather());
		}

		#region Invoke
		/// <summary>
		/// 생산물을 수거한다
		/// </summary>
		private IEnumerator OnGather() {
			if(Model.Producing.Count == 0) {
				yield break;
			}
			string itemId = Model.Producing[0];
			if(string.IsNullOrEmpty(itemId)) {
				yield break;
			}
			var itemData = ConstData.Instance.Item[itemId];
			if(itemData == null) {
				Log.Logger.Instance.LogErrorFormat("OnGather ItemData is Null itemId:{0} producing:{1}", itemId, Model.Producing.Count);
				yield break;
			}
			// LivestockFeed yields 3 units per collection and every other type yields 1, and
			// storage is checked for that amount before the request.
			var earnCount = itemData.Type == Types.ItemType.LivestockFeed ? 3 : 1;
			string capacityFullWarehouseId = string.Empty;
			if(!User.Instance.CheckEarnItem(itemId, earnCount, out capacityFullWarehouseId, true)) {
				var expandPopupWarehouseMaxLevel = SettingData.GetSettingValueAsInteger(
						"ExpandPopupWarehouseMaxLevel", 2);
				// The expansion popup is offered only for a known, owned warehouse at or below the
				// setting level (default 2) that is not the special storage; every other case
				// shows a floating message.
				if(!string.IsNullOrEmpty(capacityFullWarehouseId)
					&& User.Instance.Warehouse.ContainsKey(capacityFullWarehouseId)
					&& User.Instance.Warehouse[capacityFullWarehouseId].Level <= expandPopupWarehouseMaxLevel 
					&& capacityFullWarehouseId != Define.SpecialStorageId) {
					CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
				}
				else {
					// isFloatingMessage throttles the full-storage message to once per second on
					// repeated taps.
					if(!isFloatingMessage) {
						if(!string.IsNullOrEmpty(capacityFullWarehouseId) && capacityFullWarehouseId == Define.SpecialStorageId) {
							FloatingMessage.Create(L.Get("FloatingMsg.SpecialStorageFull"), gameObject);
						} else {
							FloatingMessage.Create(Types.ResultType.FullStorage, gameObject);
						}
						StartCoroutine(FloatingMessageTimer());
					}
					ShowProduceMenu();
					ShowSlot();
				}
				yield break;
			}
			var action = new FactoryGatherAction(User.Instance.Context, ObjectId);
			action.GameObject = gameObject;
			var helper = new ActionHelper<ResponseObjectId>(action);
			yield return helper.StartCoroutine(
				(response) => {
					// 모델에서 값을 가져온다.
					Model = User.Instance.Facility[ObjectId];

					// 수확 이벤트 발생
					var args = new FacilityEventArgs(DataId, Col, Row, IsRotate);
					GameEvent.GameEvent.OnFacilityGather(gameObject, args);

					listUI.Refresh(Model.GetCompletedItems(User.Instance));

					// 수확 파티클
					UIEffect.Create("FactoryGather", plate.gameObject);
					// Collecting shifts the queue, so completion notifications are removed and
					// scheduled again from the new model.
					RemovePush();
					return true;
				},
				(ResponseObjectId response) => {
					if(helper.Response.Result == Types.ResultType.FullStorage) {
						if(!isFloatingMessage) {
							if(!string.IsNullOrEmpty(response.CapacityFullWarehouseId) && response.CapacityFullWarehouseId == Define.SpecialStorageId) {
								FloatingMessage.Create(L.Get("FloatingMsg.SpecialStorageFull"), gameObject);
							} else {
								FloatingMessage.Create(Types.ResultType.FullStorage, gameObject);
							}
							StartCoroutine(FloatingMessageTimer());
							// When the message is throttled, execution skips this return and
							// reopens the menu and slot instead.
							return true;
						}
						ShowProduceMenu();
						ShowSlot();
					}
					return false;
				});
		}

		private IEnumerator FloatingMessageTimer() {
			// Holds the throttle flag for one second; FloatingMessageTimer is the only code that
			// clears it.
			isFloatingMessage = true;
			yield return new WaitForSeconds(1.0f);
			isFloatingMessage = false;
		}
		#endregion Invoke

		#region SlotEvent
		private void OnInstantComplete() {
			long now = Timer.GetTimestamp();
			var facility = User.Instance.Facility[ObjectId];
			int completed = Model.GetCompletedCount(User.Instance);
			if(facility.ProducingFactoryAt.Count <= completed) {
				return;
			}
			// Elapsed time is measured from the start timestamp of the first unfinished item, and
			// the cash price comes from the time still left on it.
			int passed = (int)(now - facility.ProducingFactoryAt[completed]);
			var itemId = facility.Producing[completed];
			var data = ConstData.Instance.Item[itemId];
			var remains = Model.CalcProductionTime(User.Instance, itemId) - passed;
			var cash = Calculator.TimeToCashValue(remains);
			// With double-click confirmation on, the first tap only shows an alert and sets the
			// flag, and the next tap proceeds.
			if(cash > 0 && GameSettings.IsDoubleClickToUseCash
				&& !FarmUI.Instance.IsCashUsageAlerted) {
				FloatingMessage.Create(L.Get("BuyAlert"), FloatingUI.Instance.slot.slots[0].gameObject);
				FarmUI.Instance.IsCashUsageAlerted = true;
				return;
			}
			// Without enough of this currency, the cash shop opens and the alert flag is cleared,
			// so the next attempt alerts again.
			if(!User.Instance.CheckCurrency("10200000", cash)) {
				CashShopUI.OpenCashShop(label: "factory_instant_complete");
				FarmUI.Instance.IsCashUsageAlerted = false;
				return;
			}
			// 즉시 완료 진행시 완료시까지 클릭 막는다...
			FloatingUI.Instance.slot.btnComplete.gameObject.SetActive(false);
			StartCoroutine(InstantComplete());
		}

		private IEnumerator InstantComplete() {
			if(Model.Producing.Count == 0) {
				yield break;
			}

			int remains = 0;
			int completed = Model.GetCompletedCount(User.Instance, out remains);
			string itemId = Model.Producing[Math.Min(completed, Model.Producing.Count - 1)];
			// Sends the remaining seconds as read from the model at the time of the request.
			var action = new FactoryInstanceCompleteAction(User.Instance.Context, ObjectId, remains);
			action.GameObject = gameObject;
			var helper = new ActionHelper<ResponseBase>(action);
			helper.ServerCallback = ServerReadyCallback;
			yield return helper.StartCoroutine(
				(response) => {
					// The alert flag is cleared on both success and error, so every later instant
					// completion asks for confirmation again.
					FarmUI.Instance.IsCashUsageAlerted = false;

					// 모델에서 값을 가져온다.
					Model = User.Instance.Facility[ObjectId];

					listUI.Refresh(Model.GetCompletedItems(User.Instance));

					// 수확 파티클
					UIEffect.Create("FactoryGather", gameObject);

					// 슬롯 리프레쉬
					FloatingUI.Instance.slot.Refresh(previewId);

					RemovePush();
					Analytics.Logger.CashUsage.Common("instant_complete", itemId, response.SpendCash);

					SoundManager.Instance.PlaySound("spend_currency.ogg", SoundType.E_EFFECT_TYPE);

					return true;
				},
				(ResponseBase response) => {
					FarmUI.Instance.IsCashUsageAlerted = false;
					return false;
				});
		}
		#endregion SlotEvent

		private IEnumerator CheckRest() {
			while(true) {
				// Checks every 30 seconds and raises the rest event only while the queue is empty.
				yield return new WaitForSeconds(30.0f);
				// 대기 상태에서만 체크
				if(Model.Producing.Count == 0) {
					var args = new FacilityEventArgs(DataId, Col, Row, IsRotate);
					GameEvent.GameEvent.OnFacilityRest(gameObject, args);
				}
			}
		}

		/// <summary>
		/// 슬롯 아이템별 처리 완료 프로그레스바 update
		/// </summary>
		public void SlotItemProgressBarUpdate(int remains) {
			int completed = Model.GetCompletedCount(User.Instance);
			if(Model.Producing.Count <= completed) {
				return;
			}

			UIProgressBar progressBar = FloatingUI.Instance.slot.progressbar;
			string itemId = Model.Producing[completed];
			int totalProductionTime = Model.CalcProductionTime(User.Instance, itemId);
			// For example, 30 seconds left on a 120-second item gives 1 - 30/120 = 0.75.
			progressBar.value = 1 - (float)remains/(float)totalProductionTime;
		}

		/// <summary>
		/// 생산물 Push를 삭제 한 뒤 다시 등록한다
		/// </summary>
		private void RemovePush() {
			// 제거
			LocalPushNotification.RemoveProductionComplete(ObjectId);

			// 다시 등록한다.
			int nCompleted = 0;
			int nRemains = 0;
			// The starting offset is the remaining time of the current item minus its full
			// production time; with an empty queue the offset stays 0 and the loop schedules
			// nothing.
			if(Model.Producing.Count > 0) {
				int remains = 0;
				nCompleted = Model.GetCompletedCount(User.Instance, out remains);
				if(nCompleted >= Model.Producing.Count) {
					return;
				}
				string nNextItemId = Model.Producing[nCompleted];
				int nNextTotalProductionTimes = Model.CalcProductionTime(User.Instance, nNextItemId);
				nRemains = remains - nNextTotalProductionTimes;
			}
			foreach(string itemId in Model.Producing.Skip(nCompleted)) {
				// Each unfinished item is scheduled at the running offset, and that item's
				// production time is then added, so the delays grow along the queue.
				LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, nRemains);
				nRemains += Model.CalcProductionTime(User.Instance, itemId);
			}
		}
	}
}
