/*
 * Manages a pet creature facility on the farm: placing it by drag-and-buy or installing it beside
 * its home, then showing and collecting its rewards. Awake configures the FarmMelvator unit that
 * handles movement and animation, and ownership decides whether Start initializes it. Buying runs
 * Dragging, Buy, TryBuyFacility and BuyAsync; installing runs Install, LandAutomatically and
 * LandAsync. Both paths register the facility with the terrain on success and destroy the object
 * on failure. SetInfo registers the unit with the manager and rebuilds the indicator, whose kind
 * DecideIndicator picks from the model in User.Instance.Qltons.
 */
using Melvator;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Farm.Unit;
using Melvator.GameAction.Facility;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Response;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopMelvator : Facility
{
	private const string IndicatorMelvator = "UI/Prefab/UI/MelvatorIndicator.prefab";
	private enum LandState
	{
		None,
		Install,
	}

	public enum MelvatorIndicatorState
	{
		None,
		NormalReward,
		LevelUp,
		EnergyLack,
	}

	/// <summary>
	/// Set to Install only between Install and the LandAsync response, so the counters and the Love
	/// emotion are applied only on that path.
	/// </summary>
	private LandState landState = LandState.None;
	private EventDelegate installCallback;
	protected FarmMelvator unit;
	/// <summary>
	/// Set by LandAutomatically so Start skips its initialization; LandAsync calls SetInfo instead
	/// once the landing succeeds.
	/// </summary>
	private bool doNotInitialize = false;
	/// <summary>
	/// Cleared while a finish-action request is in flight and set again on either response.
	/// </summary>
	public bool FinishActionDone = true;

	private GameObject normalRewardIndicator = null;
	private bool isNormalRewardReady = false;
	/// <summary>
	/// Assigning the same value does nothing; true rebuilds the indicator and false removes it.
	/// </summary>
	public bool IsNormalRewardReady
	{
		get
		{
			return this.isNormalRewardReady;
		}
		set
		{
			if (this.isNormalRewardReady == value)
			{
				return;
			}
			this.isNormalRewardReady = value;
			if (value)
			{
				this.SetIndicator();
			}
			else
			{
				DestroyIndicator();
			}
		}
	}

	void SetPriorityMelvator(bool value)
	{
		WorldHitPriority worldHit = gameObject.GetComponent<WorldHitPriority>();
		if(null != worldHit) {
			// The larger of the two values is assigned when value is true.
			worldHit.value = value ? 10 : 4;
		}
	}

	void Awake()
	{
		unit = gameObject.AddMissingComponent<FarmMelvator>();
		// The first child's name must match a MelvatorType member, since Enum.Parse throws
		// otherwise.
		unit.Type = (MelvatorType)Enum.Parse(typeof(MelvatorType), transform.GetChild(0).name);
		unit.Farm = Melvator.Farm.Farm.Instance;
		unit.SetAnimator(GetComponentInChildren<Animator>());
		unit.minMoveDistance = 0.5f;
		unit.radius = 0.6f;
		unit.moveSpeed = 0.45f;
		unit.turnSpeed = 5.0f;
		transform.rotation = Quaternion.LookRotation(Vector3.back + Vector3.left);
		landState = LandState.None;
	}

	void Start()
	{
		if (doNotInitialize) {
			return;
		}
		// Units without ownership are held waiting and left uninitialized.
		unit.ForceWait = ! HasOwnerShip;
		if (HasOwnerShip) {
			SetInfo();
		}
	}

	public void SetInfo()
	{
		unit.SetInfo();
		SetIndicator();
		// The guard means repeated SetInfo calls add the unit to the manager only once.
		if (HasOwnerShip && !Melvator.Farm.Farm.Instance.MelvatorManager.Contains(unit)) {
			Melvator.Farm.Farm.Instance.MelvatorManager.AddMelvator(unit);
		}
	}

	public void Install(string melvatorHomeObjectId, EventDelegate callback)
	{
		landState = LandState.Install;
		installCallback = callback;
		LandAutomatically(melvatorHomeObjectId);
	}

	private void LandAutomatically(string melvatorHomeObjectId)
	{
		doNotInitialize = true;
		InitPosition(melvatorHomeObjectId);
		// Fixing the unit's tile before the landing request keeps it on the chosen home tile.
		unit.IsLandPositionFixed = true;
		unit.col = Col;
		unit.row = Row;
		IsPressed = false;
		IsFloating = false;
		IsDragging = false;
		StartCoroutine(LandAsync());
	}

	private void InitPosition(string melvatorHomeObjectId)
	{
		Facility home;
		if (!Melvator.Farm.Farm.Instance.Terrain.Facilities.TryGetValue(melvatorHomeObjectId, out home)) {
			return;
		}
		List<KeyValuePair<int, int>> walkable = home.GetWalkableColRow();
		
		// Random.Range with int arguments excludes the upper bound, so any walkable tile of the
		// home can be picked.
		int index = UnityEngine.Random.Range(0, walkable.Count);
		SetColRow(walkable[index].Key, walkable[index].Value);
	}

	public override bool Land()
	{
		// Always reports false; placement happens through Buy or Install.
		return false;
	}

	public void Buy()
	{
		// Only a floating, not-yet-placed copy can be bought, and its flags are cleared first so
		// no further dragging applies.
		if (!IsFloating) {
			return;
		}

		IsPressed = false;
		IsFloating = false;
		IsDragging = false;
		if (!Melvator.Farm.Farm.Instance.EditModeMgr.IsOnMarkingMode()) {
			Melvator.Farm.Farm.Instance.HideGrid();
		}
		int col, row;
		// The drop position is converted to a tile. An unwalkable tile shows a message and
		// destroys the copy without contacting the server.
		Coordinate.WorldToIndex(transform.position, out col, out row);
		unit.IsLandPositionFixed = true;
		unit.col = col;
		unit.row = row;
		if (!Melvator.Farm.Farm.Instance.Terrain.Tiles.IsWalkable(col, row, unit)) {
			FloatingMessage.Create(L.Get("Msg.NotLandable"));
			Destroy(gameObject);
			return;
		}
		
		CommonHelper.TryBuyFacility(DataId, ContinueBuy, CancelBuy);
	}

	public void ContinueBuy(string dataId)
	{
		StartCoroutine(BuyAsync());
	}

	public void CancelBuy(string dataId)
	{
		Destroy(gameObject);
	}

	IEnumerator BuyAsync()
	{
		var action = new ShopMelvatorBuyAction(User.Instance.Context, DataId, GameSettings.Locale);
		action.GameObject = gameObject;
		var helper = new ActionHelper<ResponseObjectId>(action);
		// On success the server's object id replaces the local one, and the facility model is then
		// looked up by that id.
		yield return helper.StartCoroutine((ResponseObjectId response) => {
			ObjectId = response.objectId;
			HasOwnerShip = true;
			Model = User.Instance.Facility[ObjectId];
			if(! Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId)) {
				Melvator.Farm.Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);
			}
			if (this.Data.Type == FacilityType.Melvator) {
				FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
			}
			FarmUI.Instance.bottom.UpdateDP(1, Data.GreenPoint);
			unit.ForceWait = false;
			unit.SetState(FarmMelvator.State.Wait);
			unit.SetEmotion(EmotionType.Love);
			SetInfo();
			return true;
		}, (ResponseObjectId response) => {
			Destroy(gameObject);
			if (response.Result == ResultType.MelvatorMaxLimit) {
				FloatingMessage.Create(L.Get("Limit.Land.Melvator"));
				return true;
			}
			return false;
		});
	}

	private IEnumerator LandAsync()
	{
		var action = new FacilityLandAction(User.Instance.Context, ObjectId,
			DataId, IsRotate, Col, Row, null);
		var helper = new ActionHelper<ResponseBase>(action);
		yield return helper.StartCoroutine((ResponseBase response) => {
			Model = User.Instance.Facility[ObjectId];
			if(! Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId)) {
				Melvator.Farm.Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);
			}
			if (landState == LandState.Install) {
				FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
				FarmUI.Instance.bottom.UpdateDP(1, Data.GreenPoint);
				unit.SetState(FarmMelvator.State.Wait);
				unit.SetEmotion(EmotionType.Love);
			}
			landState = LandState.None;
			SetInfo();
			if (installCallback != null) {
				installCallback.Execute();
			}
			installCallback = null;
			return true;
		}, (ResponseBase response) => {
			if (Melvator.Farm.Farm.Instance.MelvatorManager.Contains(unit)) {
				Melvator.Farm.Farm.Instance.MelvatorManager.Remove(unit);
			}
			if (Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(this.ObjectId)) {
				Melvator.Farm.Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);
			}
			Destroy(gameObject);
			if (response.Result == ResultType.MelvatorMaxLimit) {
				FloatingMessage.Create(L.Get("Limit.Land.Melvator"));
				return true;
			}

			if (response.Result == ResultType.NotEnoughGreenPoint) {
				DPConfirmUI confirmUI = UIManager.Instance.Open<DPConfirmUI>();
				if (confirmUI != null) {
					confirmUI.Init(DataId);
				}
				return true;
			}

			return false;
		});
	}

	public void OnClick()
	{
		// Clicks are ignored in edit mode, while visiting, or while the unit's state string equals
		// the RewardReady name.
		if (Melvator.Farm.Farm.Instance.EditModeMgr.IsOnEditMode() ||
			unit.currentState == FarmMelvator.State.RewardReady.ToString() ||
			User.Instance.IsVisiting) {
			return;
		}
		
		MainCamera.Instance.MoveTo(transform.position, 1.0f);
		MelvatorUI.Instance.Show(ObjectId);
	}

	public void OnClickEnergyLack()
	{
		MelvatorInfoUI melvatorInfoUI = UIManager.Instance.Open<MelvatorInfoUI>();
		if (melvatorInfoUI != null) {
			melvatorInfoUI.Show(ObjectId);
		}
	}

	public void OnClickLevelUp()
	{
		MelvatorInfoUI melvatorInfoUI = UIManager.Instance.Open<MelvatorInfoUI>();
		if (melvatorInfoUI != null) {
			melvatorInfoUI.Show(ObjectId);
		}
	}

	public void OnClickFinishAction()
	{
		if (Melvator.Farm.Farm.Instance.EditModeMgr.IsOnEditMode() ||
			String.IsNullOrEmpty(ObjectId) ||
			User.Instance.IsVisiting) {
			return;
		}

		FinishActionDone = false;
		// This is not a coroutine itself; it starts the request through ActionHelper and returns
		// at once.
		FinishActionCoroutine();
	}

	protected override IEnumerator Floating()
	{
		yield return null;
	}

	protected override IEnumerator Dragging()
	{
		IsDragging = true;
		MainCamera.Instance.Hold();
		// Follows the pointer until the button is released or IsDragging is cleared elsewhere,
		// holding the unit waiting every frame.
		while (IsDragging) {
			if (Input.GetMouseButtonUp(0)) {
				break;
			}
			if (null != unit) {
				unit.ForceWait = true;
			}
			var ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
			// Intersects the camera ray with the y = 0 plane. For origin (0, 10, -10) and
			// direction (0, -1, 1), 10 / -1 = -10, so the point is (0, 0, 0).
			var xzIntersect = (ray.origin - ray.origin.y / ray.direction.y * ray.direction);
			transform.position = xzIntersect;
			yield return null;
		}
		// Dropping a copy that is not owned yet starts the purchase.
		if (! HasOwnerShip) {
			Buy();
		}
		IsDragging = false;
		MainCamera.Instance.Release();
	}

	private void OnClickCollectReward()
	{
		if (User.Instance.IsVisiting || String.IsNullOrEmpty(this.ObjectId)
			|| !this.IsNormalRewardReady) {
			return;
		}

		MelvatorInfoUI melvatorInfoUI = UIManager.Instance.Open<MelvatorInfoUI>();
		if (melvatorInfoUI != null) {
			melvatorInfoUI.Show(ObjectId);
		}
	}

	private void FinishActionCoroutine()
	{
		UIManager.Instance.ShowIndicator();
		MelvatorModel melvator = Melvator.Farm.User.Instance.Qltons[ObjectId];
		// The state is read before the request, so the work result UI appears only if the creature
		// had been on Adventure.
		MelvatorState prevState = melvator.State;
		var action = new MelvatorActionRewardAction(User.Instance.Context, this.ObjectId);
		action.GameObject = gameObject;
		var helper = new ActionHelper<ResponseMelvatorReward>(action);
		// On success the indicator is cleared, the unit returns to Wait, and the reward flag is
		// reset before the indicator is rebuilt.
		helper.StartCoroutine((ResponseMelvatorReward response) => {
			UIManager.Instance.HideIndicator();
			if (Indicator != null) {
				Destroy(Indicator.gameObject);
			}
			unit.ForceWait = false;
			unit.SetState(FarmMelvator.State.Wait);
			IsNormalRewardReady = false;
			if(prevState == MelvatorState.Adventure) {
				MelvatorWorkResultUI ui = UIManager.Instance.Open<MelvatorWorkResultUI>();
				if(null != ui) {
					ui.Init(melvator.DataId, response.Exp, response.Energy, response.EarnedLevel, response.Reward);
				}
			}
			SetIndicator();
			this.FinishActionDone = true;
			return true;
		}, (ResponseMelvatorReward response) => {
			UIManager.Instance.HideIndicator();
			this.FinishActionDone = true;
			return false;
		});
	}

	public void SetIndicator()
	{
		// Visitors, and any time the tutorial reports disabled, get no indicator.
		if(User.Instance.IsVisiting ||
			!Tutorial.Instance.IsEnable(null)) {
			if (Indicator != null) {
				Destroy(Indicator.gameObject);
			}
			return;
		}

		// Without a model for this ObjectId nothing changes, which also keeps DecideIndicator from
		// indexing a missing key.
		if (Melvator.Farm.User.Instance.Qltons == null ||
			!Melvator.Farm.User.Instance.Qltons.ContainsKey(ObjectId)) {
			return;
		}

		MelvatorIndicatorState indicatorState;
		FacilityIndicator.CallbackDelegate callback;
		DecideIndicator(out indicatorState, out callback);
		
		// Both existing indicator kinds are destroyed immediately so the new one never overlaps an
		// old one in the same frame.
		if (Indicator != null) {
			DestroyImmediate(Indicator.gameObject);
		}
		if (normalRewardIndicator != null) {
			DestroyImmediate(normalRewardIndicator);
		}
		if (indicatorState == MelvatorIndicatorState.None) {
			return;
		}

		// The normal reward prefab is parented to the creature at a fixed local height. Other
		// states use a MelvatorIndicator that follows this object with an offset and calls the
		// chosen callback on click.
		if (indicatorState == MelvatorIndicatorState.NormalReward) {
			// normal reward
			GameObject prefab = Assets.Load<GameObject>("Melvator/MelvatorIndicator/MelvatorNormalReward.prefab");
			if (prefab == null) {
				return;
			}
			GameObject normalRewardObject = (GameObject)Instantiate(prefab);
			if (normalRewardObject == null) {
				return;
			}
			normalRewardObject.transform.SetParent(transform);
			normalRewardObject.transform.localPosition = new Vector3(0, 0.718f, 0);
			normalRewardIndicator = normalRewardObject;
		}
		else {
			// normal indicator
			GameObject obj = Assets.Load<GameObject>(IndicatorMelvator);
			if (obj == null) {
				return;
			}
			GameObject indicatorObject = (GameObject)Instantiate(obj);
			if (indicatorObject == null) {
				return;
			}
			MelvatorIndicator indicator = indicatorObject.GetComponent<MelvatorIndicator>();
			indicator.InitIndicator(indicatorState);
			indicator.PositionOffset = new Vector3(0.5f, 0.7f, 0);
			indicator.Target = this.gameObject;
			indicator.ClickCallback = callback;
			Indicator = indicator;
		}
	}

	private void DestroyIndicator()
	{
		if (Indicator != null) {
			Destroy(Indicator.gameObject);
		}
		Indicator = null;
	}

	private void DecideIndicator(out MelvatorIndicatorState state, out FacilityIndicator.CallbackDelegate callback)
	{
		MelvatorModel melvator = Melvator.Farm.User.Instance.Qltons[ObjectId];

		callback = null;
		state = MelvatorIndicatorState.None;

		// Full experience takes precedence, so LevelUp shows even when a normal reward is also
		// ready; otherwise None leaves no indicator.
		if (melvator.CheckFullExp()) {
			state = MelvatorIndicatorState.LevelUp;
			callback = OnClickLevelUp;
		}
		else if (this.IsNormalRewardReady) {
			state = MelvatorIndicatorState.NormalReward;
			callback = OnClickCollectReward;
		}
	}

	public void ActionCallback()
	{
		// Resets the unit and the reward flag, then SetIndicator rebuilds whichever indicator
		// still applies.
		unit.SetState(FarmMelvator.State.Wait);
		if(Indicator != null) {
			Destroy(Indicator.gameObject);
		}
		IsNormalRewardReady = false;
		SetIndicator();
	}

	public void SetFarmMelvatorPosition(int col, int row)
	{
		// Pins the unit to a tile the same way Buy and LandAutomatically do.
		unit.IsLandPositionFixed = true;
		unit.col = col;
		unit.row = row;
	}

	public void SetFarmMelvatorForceWait(bool flag)
	{
		unit.ForceWait = flag;
	}
}
