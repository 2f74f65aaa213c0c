/*
 * Drives six special farm buildings from one component. Start picks a helper subclass by the
 * building's data id, and BasicObj hands unlock checks, taps, repair popup texts, drag-over
 * handling and indicators to that helper. A building at level 0 is broken: tapping it opens a
 * repair popup priced from its data params, and a server repair action starts the repair. A
 * once-a-second coroutine then updates the floating progress until ProducingAt passes, and a
 * completion action is sent at that point. After each successful server action, Model is re-read
 * from User.Instance.Facility, so helpers always see current state through basicObj. The mine
 * helper adds ore production, started by dragging an item onto the mine, and harvest on tap.
 */
namespace Melvator.Farm
{
	using UnityEngine;

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Collections;

	using Melvator.UI.Screen;
	using Melvator.UI.FloatingUI;
	using Melvator.UI.Large;
	using Melvator.UI.small;
	using Melvator.GameEvent;
	using Melvator.Response;
	using Melvator.Struct;
	using Melvator.Action;
	using Melvator.Types;
	using Melvator.Data;
	using Melvator.Util;
	using Melvator.UI;
	using Melvator.Sound;
	using Melvator.UnityUtils;
	using Melvator.Effect;
	using Melvator.GameAction.Facility;
	using Melvator.Farm.Npc;
	using Melvator.Farm.Gacha;
	using Melvator.GameAction.Mine;
	
	public partial class BasicObj : Facility
	{
		/// <summary>
		/// Chosen in Start from DataId; every tap, repair and indicator path calls through it, so
		/// it must be assigned before SetInfo runs.
		/// </summary>
		private BasicObjHelper helper;

		private Animator[] animators;
		
		/// <summary>
		/// Set by ShowProgress and cleared by the popup's interrupt callback; ShowProgressTime
		/// writes to the shared widget only while this is set, so the repair loop can keep ticking
		/// while the popup is closed.
		/// </summary>
		private bool isProgressShown;
		
		/// <summary>
		/// The shared floating progress widget from FloatingUI, borrowed when the player taps a
		/// building under repair.
		/// </summary>
		private FloatingProgress progress;
		
		/// <summary>
		/// The repair animation instance; a non-null value means it is showing, which makes
		/// ShowRepairAnim a no-op on repeat calls.
		/// </summary>
		private GameObject repairObj;
		
		/// <summary>
		/// The "HelpMelvator" child, looked up lazily and cached by SetHelpMelvator.
		/// </summary>
		private Transform HelpMelvator;

		private void Start()
		{
			if (DataId == Define.GachaId) {
				helper = new BasicGacha (this);

			} else if (DataId == Define.TrophyId) {
				helper = new BasicTrophy (this);

			} else if (DataId == Define.MineId) {
				helper =  new BasicMine(this);
				
			} else if (DataId == Define.LaboratoryId) {
				helper =  new BasicLaboratory(this);

			} else if (DataId == Define.MelvatorFactoryId) {
				helper =  new BasicMelvatorHome(this);

			} else if (DataId == Define.MarketId) {
				helper =  new BasicMarket(this);
			}
			
			// Runs after the helper is assigned, because SetInfo calls into it.
			this.SetInfo ();
			
			// Subscribes only while the player is below the unlock level and the building is
			// neither repaired nor under repair; TryToFocus removes the handler after it fires
			// once.
			if (User.Instance.Info.Level < helper.GetUnlockLevel() &&
			    this.Model.Level <= 0 && this.Model.ProducingAt <= 0) {
				// 미개방시설 집중
				GameEvent.Level += this.TryToFocus;
			}
		}
		
		/// <summary>
		/// Called on each level event. The Unity null check returns early for a destroyed
		/// component, and nothing happens until the new level unlocks a still-untouched building;
		/// the first such event starts the focus and unsubscribes.
		/// </summary>
		private void TryToFocus(object sender, LevelEventArgs e)
		{
			if (this == null || this.Model == null || this.Model.Level > 0 || this.Model.ProducingAt > 0 ||
				!helper.IsUnlocked(false)) {
				return;
			}
			
			this.StartCoroutine (this.TryToFocusCoroutine ());
			GameEvent.Level -= this.TryToFocus;
		}
		
		private IEnumerator TryToFocusCoroutine()
		{
			// Polls twice a second until no UI is open, so the camera move and marker don't happen
			// behind a popup.
			while (UIManager.Instance.GetOpenUICount() > 0) {
				yield return new WaitForSeconds(0.5f);
			}

			// Re-evaluated here because the level change may just have made the building unlocked.
			SetHelpMelvator(!User.Instance.IsVisiting && helper.IsUnlocked() && this.Model.ProducingAt <= 0);
			
			MainCamera.Instance.MoveTo(this.transform.position, 1.6f);
		}

		/// <summary>
		/// Stops every coroutine on this component, including a running repair loop, and restarts
		/// that loop below if the building is still under repair, so repeated calls never stack
		/// timers.
		/// </summary>
		public void SetInfo()
		{
			this.StopAllCoroutines();

			helper.SetInfo();
			
			// The help marker shows only on the player's own farm, for an unlocked building whose
			// repair hasn't started.
			SetHelpMelvator(!User.Instance.IsVisiting && helper.IsUnlocked() && this.Model.ProducingAt <= 0);

			// Level at or below 0 with a positive ProducingAt means repair is underway; level
			// exactly 0 with no repair time means repair hasn't started, so any leftover animation
			// is removed.
			if (this.Model.Level <= 0 && this.Model.ProducingAt > 0) {
				this.StartCoroutine(this.RepairProgressCoroutine());
			} else if (this.Model.Level == 0) {
				this.HideRepairAnim();
			}
		}
		
		public void SetHelpMelvator(bool isShow)
		{
			if (HelpMelvator == null)
				HelpMelvator = transform.Find("HelpMelvator");

			if (HelpMelvator != null)
				HelpMelvator.gameObject.SetActive(isShow);
		}
		
		
		public void OnClickFromOther()
		{
			this.OnClick();
		}

		/// <summary>
		/// Order matters: taps are ignored while the building is floating or while visiting; edit
		/// mode goes to the base Facility handler; the tap sound plays before the unlock check, so
		/// locked taps still sound. A broken building then opens the repair popup or, if repair is
		/// running, the progress view; a repaired one goes to the helper.
		/// </summary>
		private void OnClick()
		{
			if (IsFloating || User.Instance.IsVisiting)
			{
				return;
			}

			if (Farm.Instance.EditModeMgr.IsOnEditMode())
			{
				base.OnClick();
				
				return;
			}
			
			this.PlaySoundByClick();

			// Passing true lets the helper show its locked-building message or teaser.
			if (!helper.IsUnlocked(true))
			{
				return;
			}

			if (this.Model.Level <= 0)
			{
				if (this.Model.ProducingAt <= 0)
				{
					this.ShowRepairPopup();
				}
				else
				{
					this.ShowProgress();
				}
			}
			else
			{
				helper.OnClick();
			}
		}
		
		private void ShowRepairPopup()
		{
			// Nothing opens without a positive build time and at least one int param.
			if (this.Data.BuildTime <= 0 || this.Data.IntParams == null || this.Data.IntParams.Count <= 0)
			{
				return;
			}
			
			string message = helper.GetRepairMsgKey();
			
			EventDelegate repairInfoDelegate = helper.GetRepairInfoDelegate();
			
			// The laboratory is paid in materials instead. StrParams[0] holds exactly two
			// comma-separated item ids, and their counts sit in IntParams[2] and IntParams[3]. For
			// example, "a, b" with IntParams [x, y, 5, 3] needs 5 of a and 3 of b.
			if (this.DataId == Define.LaboratoryId)
			{
				// XXX: 연구소의 경우 하드 코딩
				if (this.Data.IntParams.Count < 4 || this.Data.StrParams == null || this.Data.StrParams.Count <= 0 || string.IsNullOrEmpty(this.Data.StrParams[0]))
				{
					return;
				}
				
				string[] rescources = this.Data.StrParams[0].Trim().Split(',');

				if (rescources.Length != 2)
				{
					return;
				}
				
				RepairUI repairUI = UIManager.Instance.Open<RepairUI>();

				if (repairUI == null)
				{
					return;
				}

				List<CountData> list = new List<CountData>();
				for (int i = 0; i < rescources.Length; i++) {
					list.Add(new CountData () {DataId = rescources [i].Trim(), Count = this.Data.IntParams [i + 2]});
				}
				repairUI.ShowJewel(list, this.Data.BuildTime, L.Get(message), repairInfoDelegate != null, repairInfoDelegate);

				// The callback is fixed when the popup opens: Repair if the player already has
				// enough, otherwise RepairByCash to buy the shortfall first.
				if (User.Instance.CheckMaterials(list))
				{
					repairUI.Callback = new EventDelegate(this.Repair);
				}
				else
				{
					repairUI.Callback = new EventDelegate(this.RepairByCash);
				}
			}
			else
			{
				// 이 패치 이후 Repair 팝업에 jewel만 필요함.
				if (this.Data.IntParams[0] <= 0)
				{
					return;
				}
				
				RepairUI repairUI = UIManager.Instance.Open<RepairUI>();

				if (repairUI == null)
				{
					return;
				}
				
				// For the other buildings, IntParams[0] is the repair price and IntParams[1] the
				// unlock level.
				int price = this.Data.IntParams[0];
				repairUI.Show(price, this.Data.BuildTime, L.Get(message), repairInfoDelegate != null, repairInfoDelegate);
				
				if (User.Instance.CheckCurrency("10100000", price))
				{
					repairUI.Callback = new EventDelegate(this.Repair);
				}
				else
				{
					repairUI.Callback = new EventDelegate(this.RepairByCash);
				}
			}
		}
		
		/// <summary>
		/// Opens the purchase UI for only what the player lacks, and calls Repair once the purchase
		/// completes.
		/// </summary>
		private void RepairByCash()
		{
			var repairUI = UIManager.Instance.Open<BuyResourceUI>();

			if (repairUI == null)
			{
				return;
			}

			if (this.DataId == Define.LaboratoryId)
			{
				var diff = new Dictionary<string, int>();
				var materials = this.Data.StrParams[0].Trim().Split(',');
				for (int i = 0; i < materials.Length; i++) {
					string name = materials [i].Trim();
					// Shortfall per material; needing 5 while owning 3 gives 2, and materials
					// already covered are left out of the dictionary.
					int deltaCount = this.Data.IntParams [i + 2] - User.Instance.GetItemCount (name);
					if (deltaCount > 0)
						diff [name] = deltaCount;
				}
				repairUI.Show(diff, string.Empty, "TODO.RepairByCash");
				repairUI.SetInfo(this.Repair);
			}
			else
			{
				int price = this.Data.IntParams[0];
				// Money shortfall is the price minus current GameMoney; a price of 500 with 320
				// owned asks for 180.
				repairUI.Show("10100000", price - (int)User.Instance.Info.GameMoney, "TODO.RepairByCash");
				repairUI.SetInfo(this.Repair);
			}
		}

		/// <summary>
		/// Sends the repair request. On success, the model is re-read and the progress loop starts.
		/// On a NotEnoughGameMoney failure, the cash purchase flow opens and true marks the error
		/// as handled; other failures return false. The local helper shadows the helper field
		/// inside this method.
		/// </summary>
		private void Repair()
		{
			FacilityBasicRepairAction action = new FacilityBasicRepairAction(User.Instance.Context, this.ObjectId, this.DataId);
			
			action.GameObject = this.gameObject;
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action, false);
			
			helper.StartCoroutine(
				response =>
				{
					this.Model = User.Instance.Facility[this.ObjectId];
					this.StartCoroutine(this.RepairProgressCoroutine());
					
					return true;
				},
				response =>
				{
					if (helper.Response.Result == ResultType.NotEnoughGameMoney)
					{
						RepairByCash();
						
						return true;
					}

					return false;
				});
		}

		/// <summary>
		/// Loads "facility/{DataId}_repair.prefab" and parents it at this building's origin; a
		/// missing prefab silently skips the animation.
		/// </summary>
		private void ShowRepairAnim()
		{
			if (this.repairObj != null)
			{
				return;
			}
			
			GameObject obj = Assets.Load<GameObject>(string.Format("facility/{0}_repair.prefab", this.DataId));
			
			if (obj == null)
			{
				return;
			}

			this.repairObj = Instantiate(obj) as GameObject;

			if (this.repairObj == null)
			{
				return;
			}
			
			this.repairObj.transform.parent = this.transform;
			this.repairObj.transform.localPosition = Vector3.zero;
		}
		
		private void HideRepairAnim()
		{
			if (this.repairObj == null)
			{
				return;
			}

			Destroy(this.repairObj);
			this.repairObj = null;
		}
		
		/// <summary>
		/// Shows the repair animation and hides the help marker. While the level stays at or below
		/// 0, each second it computes remains = ProducingAt - now, in Timer.GetTimestamp units. For
		/// example, ProducingAt 1000 at now 940 shows 60. Once remains reaches 0, it requests
		/// completion and stops.
		/// </summary>
		private IEnumerator RepairProgressCoroutine()
		{
			this.ShowRepairAnim();
			this.SetHelpMelvator(false);
			while (this.Model.Level <= 0)
			{
				long now = Timer.GetTimestamp();
				long remains = this.Model.ProducingAt - now;
				
				if (remains <= 0)
				{
					// The loop breaks even if RepairComplete returns early, so only one completion
					// request is sent per run.
					RepairComplete(false);
					
					break;
				}
				else
				{
					this.ShowProgressTime((int)remains);
				}
				
				yield return new WaitForSeconds(1f);
			}
		}
		
		/// <summary>
		/// Wires the popup's instant-complete button to RepairInstantComplete and its close to
		/// HideProgress, then draws the current time at once rather than waiting for the next loop
		/// tick.
		/// </summary>
		private void ShowProgress()
		{
			this.progress = FloatingUI.Instance.progress;
			this.progress.Show(this.gameObject, L.Get("Repairing"));
			this.progress.OnInstantComplete = new EventDelegate(this.RepairInstantComplete);
			this.progress.SetInterruptCallback(this.HideProgress);
			this.isProgressShown = true;

			long now = Timer.GetTimestamp();
			this.ShowProgressTime((int)(this.Model.ProducingAt - now));
		}
		
		private void HideProgress()
		{
			this.isProgressShown = false;
		}
		
		private void ShowProgressTime(int remains)
		{
			if (this.isProgressShown)
			{
				// Fraction done; with BuildTime 600 and 150 remaining, 1 - 150/600 = 0.75.
				this.progress.Value = 1f - ((float)remains / (float)this.Data.BuildTime);
				this.progress.Time = remains;
			}
		}
		
		private void RepairInstantComplete()
		{
			this.RepairComplete(true);
		}
		
		/// <summary>
		/// Skips when already repaired or visiting. It sends the remaining time, which is zero or
		/// negative after a natural expiry, together with the instant flag. On success it resets
		/// the cash alert flag, re-reads the model, upgrades the building in Farm, plays dust and
		/// lets the helper set up its repaired state. After an instant completion, the progress
		/// loop still running ends at its next check once the re-read model's level is 1 or more.
		/// </summary>
		private void RepairComplete(bool isInstant)
		{
			if (this.Model.Level >= 1 || User.Instance.IsVisiting)
			{
				return;
			}

			long checktime = this.Model.ProducingAt - Timer.GetTimestamp();

			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new FacilityBasicRepairCompleteAction(User.Instance.Context, this.ObjectId, this.DataId, isInstant, (int)checktime)
			{
				GameObject = this.gameObject
			}, false);

			helper.StartCoroutine(
				response =>
				{
		    		FarmUI.Instance.IsCashUsageAlerted = false;
					this.Model = User.Instance.Facility[this.ObjectId];
					Farm.Instance.UpgradeFacility(ObjectId);
					
					Effect.Create("FacilityDustLarge.prefab", this.transform.position);
					
					this.helper.SetInfo();

					return true;
				},
				response =>
				{
		    		FarmUI.Instance.IsCashUsageAlerted = false;
					return false;
				});
		}
		
		/// <summary>
		/// Forwards an item id dragged over this building from the floating menu to the helper.
		/// </summary>
		private void OnMenuDragOver(string itemId)
		{
			helper.OnMenuDragOver(itemId);
		}

		public void CreateIndicator()
		{
			helper.CreateIndicator();
		}
		
		public void DestroyIndicator()
		{
			helper.DestroyIndicator();
		}

		/// <summary>
		/// Gacha booth: taps open GachaUI, and the indicator and NPC highlight a gacha the player
		/// hasn't seen yet.
		/// </summary>
		public class BasicGacha : BasicObjHelper
		{
			private GachaNpcAniController npc;
			
			private int unlockLevel;

			public BasicGacha(BasicObj obj) : base(obj)
			{
			}

			public override string GetRepairMsgKey()
			{
				// XXX: 실제로 사용하지 않음.
				return string.Empty;
			}
			
			public override EventDelegate GetRepairInfoDelegate()
			{
				// XXX: 실제로 사용하지 않음.
				return null;
			}

			/// <summary>
			/// IntParams[1] is the unlock level; missing params give 0, which IsUnlocked treats as
			/// never unlocked. Every helper repeats this lookup.
			/// </summary>
			public override int GetUnlockLevel()
			{
				FacilityData objectData = this.basicObj.Data;

				if (objectData.IntParams == null || objectData.IntParams.Count < 2)
				{
					return 0;
				}

				return objectData.IntParams[1];
			}
			
			public override bool IsUnlocked(bool showMsg = false)
			{
				int unlockLevel = this.GetUnlockLevel();
				
				if (unlockLevel <= 0)
				{
					return false;
				}
				
				if (User.Instance.Info.Level < unlockLevel)
				{
					if (showMsg)
					{
						FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel));
					}
					
					return false;
				}
				
				return true;
			}

			public override void OnClick()
			{
				UIManager.Instance.Open<GachaUI>();
			}

			public override void OnMenuDragOver(string itemId)
			{
				FloatingMenu menu = FloatingUI.Instance.menu;
				
				if (!menu.IsTarget(this.basicObj.ObjectId))
				{
					return;
				}
			}

			/// <summary>
			/// Registers this object's GachaManager with Farm if none is set, and hides the
			/// indicator while visiting before the unlock check returns.
			/// </summary>
			public override void SetInfo()
			{
				if (Farm.Instance.GachaManager == null)
				{
					Farm.Instance.GachaManager = this.basicObj.GetComponent<GachaManager>();
				}
				
				if (this.indicator != null)
				{
					this.indicator.gameObject.SetActive(!User.Instance.IsVisiting);
				}
				
				if (User.Instance.IsVisiting || !this.IsUnlocked())
				{
					return;
				}
				
				// 가챠 NPC 스크립트
				GachaManager manager = this.basicObj.GetComponentInChildren<GachaManager>();
				
				if (manager != null)
				{
					this.npc = manager.Npc;
				}
				
				bool IsOpenableGacha = false;
				// 가챠가 열린 경우
				DateTime utcNow = Timer.UtcNow();
				// A gacha counts only while UtcNow is strictly between its parsed open and close
				// dates. A PlayerPrefs flag per user and gacha id, such as "u1.Gacha.g5", is set
				// on first sight, so the indicator and first-show state appear once per gacha per
				// user on this device.
				foreach (KeyValuePair<string, GachaData>  data in ConstData.Instance.Gacha)
				{
					GachaData gachaData = data.Value;
					DateTime openDate = DateTime.Parse(gachaData.OpenDate);
					DateTime closeDate = DateTime.Parse(gachaData.CloseDate);
					if (openDate < utcNow && utcNow < closeDate)
					{
						string key__CheckedGacha = string.Format("{0}.Gacha.{1}", User.Instance.UserId, gachaData.Id);

						if (PlayerPrefs.GetInt(key__CheckedGacha, 0) == 1)
						{
							continue;
						}

						PlayerPrefs.SetInt(key__CheckedGacha, 1);
						PlayerPrefs.Save();
						IsOpenableGacha = true;

					}
				}

				if (IsOpenableGacha)
				{
					this.CreateIndicator();
				}
				
				if (this.npc != null)
				{
					// The NPC plays its first-show state only when a new gacha was found.
					this.npc.Init(IsOpenableGacha);
				}
				
				if (Farm.Instance.GachaManager != null)
				{
					Farm.Instance.GachaManager.IsFirstShow = IsOpenableGacha;
				}
				
				
			}

			/// <summary>
			/// Creates at most one indicator, targeted at this building with its icon visible.
			/// </summary>
			public override void CreateIndicator()
			{
				if (this.indicator != null)
				{
					return;
				}
				
				GameObject obj = Assets.Load<GameObject>("UI/Prefab/UI/GachaIndicator.prefab");
				
				if (obj == null)
				{
					return;
				}
				
				GameObject effect = Instantiate(obj) as GameObject;
				
				if (effect == null)
				{
					return;
				}
				
				this.indicator = effect.GetComponent<FacilityIndicator>();
				this.indicator.Target = this.basicObj.gameObject;
				this.indicator.Icon.SetActive(true);
			}
			
			public override void DestroyIndicator()
			{
				if (this.indicator != null)
				{
					Destroy(this.indicator.gameObject);
				}
			}
		}
		
		
		/// <summary>
		/// Base for the per-building behaviour; it holds the owning BasicObj and an optional
		/// indicator that subclasses create and remove.
		/// </summary>
		public abstract class BasicObjHelper
		{
			protected BasicObj basicObj;
			
			protected FacilityIndicator indicator;
			
			public BasicObjHelper(BasicObj obj)
			{
				this.basicObj = obj;
			}
			
			public abstract void SetInfo();
			
			public abstract int GetUnlockLevel();
			
			public abstract bool IsUnlocked(bool showMsg = false);
			
			public abstract void OnClick();
			
			public abstract string GetRepairMsgKey();
			
			public abstract EventDelegate GetRepairInfoDelegate();
			
			public abstract void OnMenuDragOver(string itemId);
			
			public abstract void CreateIndicator();
			
			public abstract void DestroyIndicator();

		}
		
		/// <summary>
		/// Laboratory: taps open LaboratoryUI, the repair popup links to its guide, and a locked
		/// tap shows the laboratory teaser.
		/// </summary>
		public class BasicLaboratory : BasicObjHelper
		{
			public BasicLaboratory(BasicObj obj) : base(obj)
			{
			}
			
			public override string GetRepairMsgKey()
			{
				return "RepairBasic.Laboratory";
			}
			
			public override EventDelegate GetRepairInfoDelegate()
			{
				return new EventDelegate(delegate()
				{
					LaboratoryGuideUI laboratoryGuideUI = UIManager.Instance.Open<LaboratoryGuideUI>();
				});
			}

			public override void SetInfo()
			{
			}

			public override int GetUnlockLevel()
			{
				FacilityData objectData = this.basicObj.Data;
				
				if (objectData.IntParams == null || objectData.IntParams.Count < 2)
				{
					return 0;
				}
				
				return objectData.IntParams[1];
			}
			
			public override bool IsUnlocked(bool showMsg = false)
			{
				int unlockLevel = this.GetUnlockLevel();
				
				if (unlockLevel <= 0)
				{
					return false;
				}
				
				if (User.Instance.Info.Level < unlockLevel)
				{
					if (showMsg)
					{
						CommonHelper.ShowObjectTeaser(Define.LaboratoryId, unlockLevel, "illust_laboratory");
					}
					
					return false;
				}
				
				return true;
			}

			public override void OnClick()
			{
				UIManager.Instance.Open<LaboratoryUI>();
			}

			public override void OnMenuDragOver(string itemId)
			{
				FloatingMenu menu = FloatingUI.Instance.menu;
				
				if (!menu.IsTarget(this.basicObj.ObjectId))
				{
					return;
				}
			}
			
			public override void CreateIndicator()
			{
			}
			
			public override void DestroyIndicator()
			{
			}
		}
		
		/// <summary>
		/// Market: taps open MarketUI, the repair popup links to its guide, and a locked tap shows
		/// the market teaser.
		/// </summary>
		public class BasicMarket : BasicObjHelper
		{
			public BasicMarket(BasicObj obj) : base(obj)
			{
			}
			public override string GetRepairMsgKey()
			{
				return "RepairBasic.Market";
			}
			
			public override EventDelegate GetRepairInfoDelegate()
			{
				return new EventDelegate(delegate()
				{
					MarketGuideUI marketGuideUI = UIManager.Instance.Open<MarketGuideUI>();
				});
			}

			public override void SetInfo()
			{
			}

			public override int GetUnlockLevel()
			{
				FacilityData objectData = this.basicObj.Data;
				
				if (objectData.IntParams == null || objectData.IntParams.Count < 2)
				{
					return 0;
				}
				
				return objectData.IntParams[1];
			}
			
			public override bool IsUnlocked(bool showMsg = false)
			{
				int unlockLevel = this.GetUnlockLevel();
				
				if (unlockLevel <= 0)
				{
					return false;
				}
				
				if (User.Instance.Info.Level < unlockLevel)
				{
					if (showMsg)
					{
						CommonHelper.ShowObjectTeaser(Define.MarketId, unlockLevel, "illust_market");
					}
					
					return false;
				}
				
				return true;
			}

			public override void OnClick()
			{
				UIManager.Instance.Open<MarketUI>();
			}

			public override void OnMenuDragOver(string itemId)
			{
				FloatingMenu menu = FloatingUI.Instance.menu;
				
				if (!menu.IsTarget(this.basicObj.ObjectId))
				{
					return;
				}
			}
			
			public override void CreateIndicator()
			{
			}
			
			public override void DestroyIndicator()
			{
			}
		}
		
		/// <summary>
		/// Mine: dragging an item onto it starts mining through the server, tapping harvests the
		/// produced ore, and a floating list above the plate shows the ore stack.
		/// </summary>
		public class BasicMine : BasicObjHelper
		{
			/// <summary>
			/// Ids of Logging-type items with positive worth; these are what the produce menu
			/// offers.
			/// </summary>
			private List<string> itemIds;

			/// <summary>
			/// The floating ore list; RefreshOre needs it, so it is only valid after SetInfo ran
			/// while unlocked.
			/// </summary>
			private FloatingProductList listUI;

			/// <summary>
			/// The "Plate" child, or the building root when that child is missing; the ore list and
			/// gather effect attach here.
			/// </summary>
			private Transform plate;
			
			/// <summary>
			/// Throttles the full-storage message to one per second through FloatingMessageTimer.
			/// </summary>
			private bool isFloatingMessage;
			
			private Mine mineComponent;
			
			public BasicMine(BasicObj obj) : base(obj)
			{
			}
			
			public override string GetRepairMsgKey()
			{
				return "RepairBasic.Mine";
			}
			
			public override EventDelegate GetRepairInfoDelegate()
			{
				return new EventDelegate(delegate()
				{
					UIManager.Instance.Open<MineInfoUI>();
				});
			}
			
			/// <summary>
			/// Does nothing while locked. It creates the floating list before RefreshOre, since
			/// RefreshOre reads listUI, then passes the building and list to the Mine component.
			/// </summary>
			public override void SetInfo()
			{
				if (!this.IsUnlocked())
				{
					return;
				}

				GameObject obj = Assets.Load<GameObject>("UI/Prefab/UI/FloatingLivestockProductList.prefab");

				if (obj == null)
				{
					return;
				}

				if (this.listUI != null)
				{
					Destroy(this.listUI.gameObject);
					this.listUI = null;
				}

				GameObject farmList = Instantiate(obj) as GameObject;

				if (farmList == null)
				{
					return;
				}
				
				this.plate = this.basicObj.transform.Find("Plate");
				
				if (this.plate == null)
				{
					this.plate = this.basicObj.transform;
				}
				
				listUI = farmList.GetComponent<FloatingProductList>();

				listUI.Show(plate.gameObject);
				this.RefreshOre();
				
				this.itemIds = ConstData.Instance.Item.FindAll(x => x.Type == ItemType.Logging && x.Worth > 0).Select(x => x.Id).ToList();

				mineComponent = basicObj.GetComponentInChildren<Mine>();
				if (mineComponent != null) {
					mineComponent.Init(ref basicObj, ref listUI);
				}
			}
			
			public override int GetUnlockLevel()
			{
				FacilityData objectData = this.basicObj.Data;
				
				if (objectData.IntParams == null || objectData.IntParams.Count < 2)
				{
					return 0;
				}
				
				return objectData.IntParams[1];
			}
			
			public override bool IsUnlocked(bool showMsg = false)
			{
				int unlockLevel = this.GetUnlockLevel();
				
				if (unlockLevel <= 0)
				{
					return false;
				}
				
				if (User.Instance.Info.Level < unlockLevel)
				{
					if (showMsg)
					{
						CommonHelper.ShowObjectTeaser(Define.MineId, unlockLevel, "illust_mine");
					}
					
					return false;
				}
				
				return true;
			}
			
			/// <summary>
			/// While the mining animation runs, a tap first forces it to finish, and gathers only
			/// if ore is already shown. Otherwise an empty mine opens the produce menu and a mine
			/// holding ore gathers.
			/// </summary>
			public override void OnClick()
			{
				if (mineComponent != null && mineComponent.IsMining) {
					// Anim 을 모두 재생시키고
					this.PassMiningAni();
					// ore 가 있으면 Gather
					if (basicObj.Model.Producing.Count > 0 && mineComponent.IsShowOre) {
						this.Gather();
					}
				} else {
					if (this.basicObj.Model.Producing.Count <= 0)
					{
						this.ShowProduceMenu();
					}
					else
					{
						this.Gather();
					}
				}
			}

			/// <summary>
			/// 다른 버튼은 클릭이 가능하므로 클릭 시 채굴 중이면 채굴 이미션 의 애니메이션을 모두 재생한 후 수확
			/// </summary>
			private void PassMiningAni()
			{
				if (mineComponent != null) {
					// Mining ani 를 진행하고 있었으므로 Animation을 강제로 마무리
					if (mineComponent.Anim != null) {
						foreach (Animator item in this.mineComponent.Anim) {
							// Jumps every animator to its "Wait" state so the mining animation is
							// cut short.
							item.Play("Wait");
						}
					}
					// 강제로 끝냈으므로 현 데이터를 초기화
					mineComponent.IsMining = false;
				}
				
				this.RefreshOre();
			}

			private void ShowProduceMenu()
			{
				FloatingUI.Instance.menu.NoneFacilityShow(this.basicObj.ObjectId, this.basicObj.gameObject, this.itemIds, L.Facility(this.basicObj.DataId), false);
				SoundManager.Instance.PlaySound("tap_mine.ogg", SoundType.E_EFFECT_TYPE);
			}
			
			/// <summary>
			/// Harvests the first produced item, one unit at a time. If it won't fit, and the
			/// limiting warehouse is at or below ExpandPopupWarehouseMaxLevel (default 2), the
			/// expansion popup opens. For example, level 2 gets the popup and level 3 gets the
			/// full-storage message plus the produce menu.
			/// </summary>
			private void Gather()
			{
				if (this.basicObj.Model.Producing.Count <= 0)
				{
					return ;
				}
				
				string producingItemId = this.basicObj.Model.Producing[0];
				string limitedStorageId = string.Empty;

				if (!User.Instance.CheckEarnItem(producingItemId, 1, out limitedStorageId, true))
				{
					int expMax = SettingData.GetSettingValueAsInteger ("ExpandPopupWarehouseMaxLevel", 2);
					if (!string.IsNullOrEmpty (limitedStorageId) &&
					    User.Instance.Warehouse.ContainsKey (limitedStorageId) &&
					    User.Instance.Warehouse [limitedStorageId].Level <= expMax) {
						CommonHelper.ShowStorageExpansion (limitedStorageId);
					} else {
						if (!this.isFloatingMessage)
						{
							FloatingMessage.Create(ResultType.FullStorage, this.basicObj.gameObject);
							this.basicObj.StartCoroutine(this.FloatingMessageTimer());
						}
						this.ShowProduceMenu();
					}
					return ;
				}

				// No failure handler is passed, so failures go to ActionHelper's default handling;
				// on success the model and ore list are refreshed and the gather effect plays on
				// the plate.
				ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new MineGatherAction(User.Instance.Context, basicObj.ObjectId)
				{
					GameObject = basicObj.gameObject
				}, false);
				
				helper.StartCoroutine(
					response =>
					{
						this.basicObj.Model = User.Instance.Facility[basicObj.ObjectId];
						this.RefreshOre();
						if (plate != null)
						{
							UIEffect.Create("FactoryGather", this.plate.gameObject);
						}

						return true;
					}
				);
			}
			
			/// <summary>
			/// Started on basicObj because the helper is not a MonoBehaviour; holds the throttle
			/// for one second.
			/// </summary>
			private IEnumerator FloatingMessageTimer()
			{
				this.isFloatingMessage = true;

				yield return new WaitForSeconds(1f);

				this.isFloatingMessage = false;
			}

			private void RefreshOre()
			{
				this.listUI.Refresh(this.basicObj.Model.Producing);
			}

			/// <summary>
			/// Acts only when the floating menu targets this mine. If the player can't spend one of
			/// the item, the buy UI opens with Produce as its callback; otherwise production starts
			/// at once.
			/// </summary>
			public override void OnMenuDragOver(string itemId)
			{
				FloatingMenu menu = FloatingUI.Instance.menu;

				if (!menu.IsTarget(this.basicObj.ObjectId))
				{
					return;
				}

				if (!User.Instance.CheckSpendItem(itemId, 1))
				{
					BuyResourceUI buyUI = UIManager.Instance.Open<BuyResourceUI>();
					
					if (buyUI != null)
					{
						buyUI.SetInfo(itemId, this.Produce);
						buyUI.Show(itemId, 1, "Mine.MiningCash");
					}
				}
				else
				{
					this.Produce(itemId);
				}
			}

			/// <summary>
			/// Hides all floating UI and sends the mining action. On success it plays the
			/// item-spend drop, marks mining, plays each animator's "Produce" state and re-reads
			/// the model; on failure it clears the mining flag so taps go back to the normal path.
			/// </summary>
			private void Produce(string itemId)
			{
				Melvator.UI.FloatingUI.FloatingUI.Instance.HideAll();

				ActionHelper<ResponseMineMining> helper = new ActionHelper<ResponseMineMining>(new MineMiningAction(User.Instance.Context, this.basicObj.ObjectId, itemId)
				{
					GameObject = this.basicObj.gameObject
				}, false);

				helper.StartCoroutine(
					response =>
					{
						DropItem.SpendItem(itemId, this.basicObj.gameObject, 1);
						if (mineComponent != null) {
							mineComponent.IsMining = true;
							if (mineComponent.Anim != null) {
								foreach (Animator item in mineComponent.Anim) {
									item.Play("Produce");
								}
							}
						}
						
						this.basicObj.Model = User.Instance.Facility[this.basicObj.ObjectId];
						return true;
					},
					response =>
					{
						if (mineComponent != null) {
							mineComponent.IsMining = false;
						}
						return false;
					});
			}

			public override void CreateIndicator()
			{
			}
			
			public override void DestroyIndicator()
			{
			}
		}

		/// <summary>
		/// Character home: taps open the character list, and the repair popup's info button opens
		/// the guide on tab 3.
		/// </summary>
		public class BasicMelvatorHome : BasicObjHelper
		{
			public BasicMelvatorHome(BasicObj obj) : base(obj)
			{
			}
			
			public override string GetRepairMsgKey()
			{
				return "RepairBasic.MelvatorHouse";
			}
			
			public override EventDelegate GetRepairInfoDelegate()
			{
				return new EventDelegate(delegate()
				{
					MelvatorGuideUI melvatorGuideUI = UIManager.Instance.Open<MelvatorGuideUI>();
					
					if (melvatorGuideUI != null)
					{
						melvatorGuideUI.SelectTab(3);
					}
				});
			}

			/// <summary>
			/// While visiting, any indicator is removed.
			/// </summary>
			public override void SetInfo()
			{
				if (User.Instance.IsVisiting)
				{
					this.DestroyIndicator();
				}
			}

			public override int GetUnlockLevel()
			{
				FacilityData objectData = this.basicObj.Data;
				
				if (objectData.IntParams == null || objectData.IntParams.Count < 2)
				{
					return 0;
				}
				
				return objectData.IntParams[1];
			}
			
			public override bool IsUnlocked(bool showMsg = false)
			{
				int unlockLevel = this.GetUnlockLevel();
				
				if (unlockLevel <= 0)
				{
					return false;
				}
				
				if (User.Instance.Info.Level < unlockLevel)
				{
					if (showMsg)
					{
						CommonHelper.ShowObjectTeaser(Define.MelvatorFactoryId, unlockLevel, "illust_qltonhouse");
					}
					
					return false;
				}
				
				return true;
			}

			public override void OnClick()
			{
				MelvatorListUI melvatorListUI = UIManager.Instance.Open<MelvatorListUI>();
				
				if (melvatorListUI != null)
				{
					melvatorListUI.Show();
				}
			}

			public override void OnMenuDragOver(string itemId)
			{
				FloatingMenu menu = FloatingUI.Instance.menu;
				
				if (!menu.IsTarget(this.basicObj.ObjectId))
				{
					return;
				}
			}
						
			/// <summary>
			/// Only a repaired home gets an indicator, and at most one; the offset lifts it above
			/// the building.
			/// </summary>
			public override void CreateIndicator()
			{
				if (this.basicObj.Model.Level <= 0)
				{
					return;
				}
				
				if (this.indicator != null)
				{
					return;
				}
				
				GameObject obj = Assets.Load<GameObject>("UI/Prefab/UI/GachaIndicator.prefab");
				
				if (obj == null)
				{
					return;
				}
				
				GameObject effect = Instantiate(obj) as GameObject;
				
				if (effect == null)
				{
					return;
				}
				
				this.indicator = effect.GetComponent<FacilityIndicator>();
				this.indicator.Target = this.basicObj.gameObject;
				this.indicator.PositionOffset = new Vector3(0.2f, 0.7f, 0f);
				this.indicator.Icon.SetActive(true);
			}
			
			public override void DestroyIndicator()
			{
				if (this.indicator != null)
				{
					Destroy(this.indicator.gameObject);
				}
				
				this.indicator = null;
			}
		}

		/// <summary>
		/// Trophy hall: taps open SeveralRankUI, and the indicator signals unreceived rank results.
		/// </summary>
		public class BasicTrophy : BasicObjHelper
		{
			public BasicTrophy(BasicObj obj) : base(obj)
			{
			}
			
			public override string GetRepairMsgKey()
			{
				return string.Empty;
			}
			
			public override EventDelegate GetRepairInfoDelegate()
			{
				return null;
			}

			/// <summary>
			/// Uses unreceived entries when the result list is loaded, and falls back to the
			/// new-sticker flag when it is null; visitors never see the icon.
			/// </summary>
			public override void SetInfo()
			{
				if (!this.IsUnlocked())
				{
					return;
				}

				if (!User.Instance.IsVisiting)
				{
					bool isIndicator = false;
					if (User.Instance.SeveralRankResultInfoList != null) {
						isIndicator = (User.Instance.SeveralRankResultInfoList.Count(x => !x.Received) > 0);
					} else {
						isIndicator = User.Instance.SeveralRankHasNewSticker;
					}
					this.SetIndicator(isIndicator);
				}
				else
				{
					this.SetIndicator(false);
				}
			}
			
			public override int GetUnlockLevel()
			{
				FacilityData objectData = this.basicObj.Data;
				
				if (objectData.IntParams == null || objectData.IntParams.Count < 2)
				{
					return 0;
				}
				
				return objectData.IntParams[1];
			}
			
			public override bool IsUnlocked(bool showMsg = false)
			{
				int unlockLevel = this.GetUnlockLevel();
				
				if (unlockLevel <= 0)
				{
					return false;
				}
				
				if (User.Instance.Info.Level < unlockLevel)
				{
					if (showMsg)
					{
						FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel));
					}
					
					return false;
				}
				
				return true;
			}
			
			public override void OnClick()
			{
				UIManager.Instance.Open<SeveralRankUI>();
			}
			
			/// <summary>
			/// Creates the indicator lazily and then only toggles its icon, so the indicator object
			/// itself stays in place.
			/// </summary>
			private void SetIndicator(bool flag)
			{
				if (this.indicator == null)
				{
					this.CreateIndicator();
				}
				
				if (this.indicator != null && this.indicator.Icon != null)
				{
					this.indicator.Icon.SetActive(flag);
				}
			}
			
			/// <summary>
			/// The trophy indicator starts with its icon hidden; SetIndicator decides whether to
			/// show it.
			/// </summary>
			public override void CreateIndicator()
			{
				if (this.indicator != null)
				{
					return;
				}
				
				GameObject obj = Assets.Load<GameObject>("UI/Prefab/UI/TrophyIndicator.prefab");
				
				if (obj == null)
				{
					return;
				}
				
				GameObject effect = Instantiate(obj) as GameObject;
				
				if (effect == null)
				{
					return;
				}
				
				this.indicator = effect.GetComponent<FacilityIndicator>();
				this.indicator.Target = this.basicObj.gameObject;
				this.indicator.Icon.SetActive(false);
			}
			
			public override void DestroyIndicator()
			{
			}
			
			public override void OnMenuDragOver(string itemId)
			{
				FloatingMenu menu = FloatingUI.Instance.menu;
				
				if (!menu.IsTarget(this.basicObj.ObjectId))
				{
					return;
				}
			}
		}
	}
}
