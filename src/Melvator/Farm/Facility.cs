/*
 * Drives one grid-placed farm object through its whole life. It pairs a server-backed
 * FacilityModel, which holds position, rotation, build timestamps and the stored flag, with static
 * FacilityData, which holds size, type and build time. Init picks one of three starts: a new
 * purchase or a stored item floats under the pointer, and an already placed object sits at its
 * model cell. A long press runs Floating, which hands off to Dragging; release leads to Land,
 * which sends a land request through LandAsync for owned objects or starts a purchase through
 * FacilityBuyAsync for new ones, while Store runs StoreAsync and then RemoveFacility. floatingCol
 * and floatingRow hold the candidate cell while the object moves, and they reach Model.Col and
 * Model.Row only through a successful server response. In edit mode the shared
 * StaticObjects.Instance.FacilitySelected list drives group dragging, line selection of matching
 * neighbours and quarter-turn rearrangement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Effect;
using Melvator.Farm;
using Melvator.GameAction.EventQuest;
using Melvator.GameAction.Facility;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.Farm
{
	/// <summary>
	/// Attached to the root GameObject of a placed object; NGUI delivers OnPress and OnClick to it
	/// through the BoxCollider that Init adds on first initialisation.
	/// </summary>
	public class Facility : MonoBehaviour
	{
		/// <summary>
		/// Axis along which the edit-mode line selection currently runs; SelectLine sets or toggles
		/// it, RotatePositionAll swaps Row and Col, and IsLining uses it to decide which neighbours
		/// count as adjacent.
		/// </summary>
		public Facility.SelectType selectType;

		/// <summary>
		/// Grid cell the object is drawn at while floating or dragging; it can differ from
		/// Model.Col and Model.Row until a buy or land response commits it, and Land resets it to
		/// the committed cell when the spot is rejected.
		/// </summary>
		public int floatingCol;

		public int floatingRow;

		/// <summary>
		/// Rotation captured when the object is lifted; Land restores it when an already placed
		/// object is dropped on a spot that is not landable.
		/// </summary>
		public bool prevRotate;

		/// <summary>
		/// Construction effect parented under this transform; every BuildState change destroys and
		/// replaces it, and Init destroys any leftover one so a reused object starts clean.
		/// </summary>
		public GameObject workingBox;

		/// <summary>
		/// Tinting helper; it stays null for Field and FacilityType.Melvator objects and for a
		/// dynamic-batch Deco that is not loaded, which is why every colour method returns early on
		/// null.
		/// </summary>
		protected ColorObject color;

		/// <summary>
		/// Time.time of the latest press; OpenPopup defers the popup until at least 0.2 seconds
		/// have passed since this moment, so the press bounce can play first.
		/// </summary>
		private float startTimeOfHOTween;

		/// <summary>
		/// Set when OpenPopup had to defer; CheckDurationTimeForPopup reads it after its wait and
		/// opens the popup then.
		/// </summary>
		private bool openPopupState;

		public bool IsMoving;

		/// <summary>
		/// True from the buy request until the server callback reports success; while it is set,
		/// ShowProgress does not wire the instant-complete button, and the helper's ServerCallback
		/// wires it later.
		/// </summary>
		protected bool waitServerBuy;

		/// <summary>
		/// Set for the whole store sequence; Land refuses to run while it is set. RemoveFacility
		/// clears it at the end, and Store clears it when the store is refused.
		/// </summary>
		public bool IsDuringstore;

		/// <summary>
		/// One-shot callback: LandAsync and RemoveFacility execute it after a successful land or
		/// store and then set it to null.
		/// </summary>
		private EventDelegate storeOrLandCallback;

		public bool isTryingBuy;

		public bool isReuseObject;

		private bool isDraggingEdit;

		/// <summary>
		/// Coroutine method names used with the string form of StartCoroutine; renaming
		/// OnDraggingEditCoroutine or CheckDraggingEditState without updating these strings
		/// silently stops group dragging from starting or ending.
		/// </summary>
		private readonly string OnDraggingEditCoroutineStr = "OnDraggingEditCoroutine";

		private readonly string CheckDraggingEditStateStr = "CheckDraggingEditState";

		/// <summary>
		/// Empty for an object that has not been bought yet; Init uses that to choose the purchase
		/// path, and FacilityBuyAsync fills it from the server response.
		/// </summary>
		public string ObjectId { get; protected set; }

		public string DataId { get; protected set; }

		public FacilityModel Model { get; set; }

		public FacilityData Data { get; protected set; }

		public bool IsFloating { get; set; }

		public bool IsDragging { get; set; }

		public bool IsPressed { get; set; }

		/// <summary>
		/// False only for a not-yet-bought object; Land uses it to choose between a land request
		/// and a purchase.
		/// </summary>
		public bool HasOwnerShip { get; protected set; }

		/// <summary>
		/// True while the shared floating progress panel shows this object; UpdateProgress writes
		/// to the panel only when it is set, and HideProgress clears it.
		/// </summary>
		public bool HasFloatingUI { get; protected set; }

		public Melvator.UI.Screen.FacilityIndicator Indicator { get; set; }

		/// <summary>
		/// Committed cell from the model, not the floating one; Terrain add and remove calls use
		/// these values.
		/// </summary>
		public int Col
		{
			get
			{
				return this.Model.Col;
			}
		}

		public int Row
		{
			get
			{
				return this.Model.Row;
			}
		}

		public void SetColRow(int col, int row)
		{
			this.Model.SetColRow(col, row, true);
		}

		/// <summary>
		/// Footprint sizes follow the rotation: a 2-by-3 Data footprint reports ColSize 3 and
		/// RowSize 2 when rotated.
		/// </summary>
		public int ColSize
		{
			get
			{
				return (!this.IsRotate) ? this.Data.ColSize : this.Data.RowSize;
			}
		}

		public int RowSize
		{
			get
			{
				return (!this.IsRotate) ? this.Data.RowSize : this.Data.ColSize;
			}
		}

		/// <summary>
		/// The setter writes the model first, so the ColSize and RowSize getters already see the
		/// new rotation before the transform is updated.
		/// </summary>
		public virtual bool IsRotate
		{
			get
			{
				return this.Model.Rotate;
			}
			set
			{
				// The model is changed here directly on the client; the server learns the rotation
				// only through the next land or buy request.
				this.Model.Rotate = value;
				Vector3 eulerAngles = base.transform.eulerAngles;
				Vector3 localScale = base.transform.localScale;
				int row;
				int col;
				// Rotation turns the model 90 degrees about y and mirrors it on x; the sign checks
				// keep repeated sets idempotent, so setting true twice does not flip the mirror
				// back.
				if (value)
				{
					eulerAngles.y = 90f;
					if (localScale.x > 0f)
					{
						localScale.x = -localScale.x;
					}
					// The local names row and col are swapped against their meaning, but the pair
					// passed to CalcStructPosition always equals ColSize, RowSize for the new
					// rotation (rotated: Data.RowSize, Data.ColSize; not rotated: Data.ColSize,
					// Data.RowSize).
					row = this.Data.RowSize;
					col = this.Data.ColSize;
				}
				else
				{
					eulerAngles.y = 0f;
					if (localScale.x < 0f)
					{
						localScale.x = -localScale.x;
					}
					row = this.Data.ColSize;
					col = this.Data.RowSize;
				}
				base.transform.eulerAngles = eulerAngles;
				base.transform.localScale = localScale;
				// Positioned from the floating cell, so callers must set floatingCol and
				// floatingRow first when they want a specific cell, as Land does before restoring
				// prevRotate.
				base.transform.position = Coordinate.CalcStructPosition(this.floatingCol, this.floatingRow, row, col);
				Farm.Instance.EditModeMgr.UpdateSelectedMarks(this, 0, 0);
			}
		}

        /// <summary>
        /// The getter reads state derived by the model; the setter changes only the visuals (effect
        /// object, sunken model, pop-up tween) and never writes to the model.
        /// </summary>
        public FacilityState BuildState
        {
            get
            {
                return this.Model.GetBuildState();
            }
            set
            {
                // An object with no child transforms has no model visual to sink or raise, so no
                // state change is applied.
                if (base.transform.childCount == 0)
                {
                    return;
                }
                // Under construction or while waiting for the buy response: swap in the
                // scaffolding effect and push child 0 and any child named "melvator" 10 units
                // below ground so only the effect is seen.
                if (value == FacilityState.InProgress || value == FacilityState.WaitNetwork)
                {
                    if (this.workingBox != null)
                    {
                        UnityEngine.Object.Destroy(this.workingBox);
                    }
                    this.workingBox = (UnityEngine.Object.Instantiate(Assets.Load<GameObject>("Effect/architecture03.prefab")) as GameObject);
                    this.workingBox.transform.parent = base.transform;
                    this.workingBox.transform.localPosition = Vector3.zero;
                    if (this.color != null)
                    {
                        // Re-collects renderers so the new effect is tinted along with the object,
                        // for example red while dragging over a blocked cell.
                        this.color.FindRenderers();
                    }
                    base.transform.GetChild(0).localPosition = new Vector3(0f, -10f, 0f);
                    Transform melvator = base.transform.Find("melvator");
                    if (null != melvator)
                    {
                        melvator.localPosition = new Vector3(0f, -10f, 0f);
                    }
                }
                else if (value == FacilityState.Complete)
                {
                    // Built but not yet activated: a different effect prefab replaces the
                    // scaffolding, and the model stays sunk until Idle.
                    if (this.workingBox != null)
                    {
                        UnityEngine.Object.Destroy(this.workingBox);
                    }
                    this.workingBox = (UnityEngine.Object.Instantiate(Assets.Load<GameObject>("Effect/architecture02.prefab")) as GameObject);
                    this.workingBox.transform.parent = base.transform;
                    this.workingBox.transform.localPosition = Vector3.zero;
                    base.transform.GetChild(0).localPosition = new Vector3(0f, -10f, 0f);
                    Transform melvator = base.transform.Find("melvator");
                    if (null != melvator)
                    {
                        melvator.localPosition = new Vector3(0f, -10f, 0f);
                    }
                }
                else if (value == FacilityState.Idle)
                {
                    // Activation finished: the effect plays Open, its parts are destroyed or faded
                    // after 1.8 seconds, and the whole box is destroyed after 2.5 seconds; a box
                    // with no EffectController is destroyed at once.
                    if (this.workingBox != null)
                    {
                        Animator component = this.workingBox.GetComponent<Animator>();
                        if (component != null)
                        {
                            component.Play("Open");
                        }
                        EffectController effectController = this.workingBox.GetComponent<EffectController>();
                        if (effectController != null)
                        {
                            GameObject[] effectList = effectController.effectList;
                            GameObject[] othereffectList = effectController.othereffectList;
                            for (int i = 0; i < effectList.Length; i++)
                            {
                                UnityEngine.Object.Destroy(effectList[i], 1.8f);
                            }
                            for (int j = 0; j < othereffectList.Length; j++)
                            {
                                // Each entry in othereffectList is expected to carry a TweenAlpha;
                                // the delay matches the 1.8 second destroy of effectList.
                                TweenAlpha tweenAlpha = othereffectList[j].GetComponent<TweenAlpha>();
                                tweenAlpha.delay = 1.8f;
                                tweenAlpha.enabled = true;
                            }
                            UnityEngine.Object.Destroy(this.workingBox, 2.5f);
                        }
                        else
                        {
                            UnityEngine.Object.Destroy(this.workingBox, 0f);
                        }
                    }
                    // Squashes y to half height and bounces back to 1 over 0.6 seconds; x keeps
                    // its sign, so a mirrored, rotated object stays mirrored.
                    Vector3 localScale = base.transform.localScale;
                    base.transform.localScale = new Vector3(localScale.x, 0.5f, localScale.z);
                    Holoville.HOTween.HOTween.To(base.transform, 0.6f, "localScale", new Vector3(localScale.x, 1f, localScale.z), false, Holoville.HOTween.EaseType.EaseOutBounce, 0f);
                    if (base.transform.childCount > 0)
                    {
                        base.transform.GetChild(0).localPosition = Vector3.zero;
                    }
                    Transform melvator = base.transform.Find("melvator");
                    if (null != melvator)
                    {
                        melvator.localPosition = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// Returns without touching anything when model or data is null. Objects can be reused, so
        /// every call resets position and flags, but the collider and colour helper are added only
        /// when isFirstInit is true.
        /// </summary>
        public virtual void Init(string objectId, FacilityModel model, FacilityData data, bool isFirstInit)
        {
            if (model == null || data == null)
            {
                return;
            }
            if (this.workingBox != null)
            {
                UnityEngine.Object.Destroy(this.workingBox);
            }
            this.ObjectId = objectId;
            this.DataId = model.DataId;
            this.Model = model;
            this.Data = data;
            // Runs the rotation setter before the branches below set floatingCol and floatingRow,
            // so each branch sets the final position itself afterwards.
            this.IsRotate = model.Rotate;
            this.HasFloatingUI = false;
            // Obstacles get no WorldHitPriority from Init.
            if (data.Type != FacilityType.Obstacle)
            {
                this.SetPriority();
            }
            // No object id means a new purchase: it appears under the pointer, is not owned, and
            // Land will start the buy flow.
            if (string.IsNullOrEmpty(objectId))
            {
                Coordinate.GetIndexByScreenPoint(Input.mousePosition, out this.floatingCol, out this.floatingRow);
                base.transform.position = Coordinate.CalcStructPosition(this.floatingCol, this.floatingRow, data.ColSize, data.RowSize);
                this.IsFloating = true;
                this.IsDragging = true;
                this.IsPressed = false;
                this.HasOwnerShip = false;
                this.IsMoving = false;
                // In floor edit mode a floor-type object is placed by the floor mode rather than
                // by following the pointer, so no drag starts and IsDragging is cleared.
                if (Farm.Instance.EditModeMgr.CurModeState != EditModeState.Floor || !EditModeBase.IsFloorType(this.Data))
                {
                    base.StartCoroutine(this.Dragging());
                }
                else
                {
                    this.IsDragging = false;
                }
            }
            else if (this.Model.IsStored)
            {
                Coordinate.GetIndexByScreenPoint(Input.mousePosition, out this.floatingCol, out this.floatingRow);
                base.transform.position = Coordinate.CalcStructPosition(this.floatingCol, this.floatingRow, data.ColSize, data.RowSize);
                this.IsFloating = true;
                this.IsDragging = true;
                this.IsPressed = false;
                this.prevRotate = model.Rotate;
                this.HasOwnerShip = true;
                this.IsMoving = false;
                if (Farm.Instance.EditModeMgr.CurModeState != EditModeState.Floor || !EditModeBase.IsFloorType(this.Data))
                {
                    base.StartCoroutine(this.Dragging());
                }
                else
                {
                    this.IsDragging = false;
                }
            }
            else
            {
                // Already placed: the floating cell equals the committed cell, and the object is
                // drawn at its model position with the rotated footprint.
                this.floatingCol = model.Col;
                this.floatingRow = model.Row;
                this.prevRotate = model.Rotate;
                this.IsFloating = false;
                this.IsDragging = false;
                this.IsPressed = false;
                this.HasOwnerShip = true;
                this.IsMoving = true;
                base.transform.position = Coordinate.CalcStructPosition(model.Col, model.Row, this.ColSize, this.RowSize);
                // Construction polling starts only for timed, non-BasicObj objects that are not
                // yet Idle; Constructing itself stops once the model level is above zero.
                if (this.Data.Type != FacilityType.BasicObj && this.Data.BuildTime > 0 && this.BuildState != FacilityState.Idle)
                {
                    base.StartCoroutine(this.Constructing());
                }
                this.InitWalkable();
            }
            this.CreateExpandStorageIndicator();
            if (!isFirstInit)
            {
                return;
            }
            if (base.GetComponent<BoxCollider>() == null)
            {
                BoxCollider boxCollider = base.gameObject.AddComponent<BoxCollider>();
                // Livestock get a small fixed collider; others cover the footprint, with x
                // spanning RowSize and z spanning ColSize, matching the rotated sizes.
                if (data.Type == FacilityType.Livestock)
                {
                    boxCollider.size = new Vector3(0.6f, 0.4f, 0.6f);
                    boxCollider.center = new Vector3(0f, 0.2f, 0f);
                }
                else
                {
                    boxCollider.size = new Vector3((float)this.RowSize, 0.2f, (float)this.ColSize);
                    boxCollider.center = new Vector3(0f, 0.1f, 0f);
                }
            }
            // For dynamic-batch types a Deco gets a BatchedColorObject only when its Deco
            // component reports Loaded; otherwise color stays null.
            if (UnityUtils.BatchObjectManager.Instance.IsDynamicBatchType(data.Type))
            {
                bool flag = true;
                if (data.Type == FacilityType.Deco)
                {
                    Deco deco = this as Deco;
                    if (deco == null || !deco.Loaded)
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    BatchedColorObject batchedColorObject = base.gameObject.AddComponent<BatchedColorObject>();
                    if (batchedColorObject != null)
                    {
                        batchedColorObject.Init(data, this);
                    }
                    this.color = batchedColorObject;
                }
            }
            else if (data.Type != FacilityType.Field && data.Type != FacilityType.Melvator)
            {
                this.color = base.gameObject.AddComponent<ColorObject>();
            }
        }

        /// <summary>
        /// Marks each footprint cell in the terrain as blocked unless its index is in the walkable
        /// set for this object. Indexes count column by column: with ColSize 2 and RowSize 3, cell
        /// (Col, Row+2) is index 2 and (Col+1, Row) is index 3. A null set leaves the terrain
        /// untouched.
        /// </summary>
        private void InitWalkable()
        {
            HashSet<int> walkablePos = Farm.Instance.Terrain.Tiles.GetWalkablePos(base.gameObject, this.Data);
            if (walkablePos == null)
            {
                return;
            }
            int num = 0;
            for (int i = this.Col; i < this.Col + this.ColSize; i++)
            {
                for (int j = this.Row; j < this.Row + this.RowSize; j++)
                {
                    bool flag = walkablePos != null && walkablePos.Contains(num);
                    Farm.Instance.Terrain.Tiles.MarkWorld(this, i, j, !flag);
                    num++;
                }
            }
        }

        /// <summary>
        /// Returns the footprint cells, at the committed position and rotated size, that the
        /// terrain currently reports as walkable, in column-major order; the list is empty when
        /// none are walkable.
        /// </summary>
        public List<KeyValuePair<int, int>> GetWalkableColRow()
        {
            List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>();
            for (int i = this.Col; i < this.Col + this.ColSize; i++)
            {
                for (int j = this.Row; j < this.Row + this.RowSize; j++)
                {
                    if (Farm.Instance.Terrain.Tiles.IsWalkable(i, j))
                    {
                        list.Add(new KeyValuePair<int, int>(i, j));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Sets the WorldHitPriority value used to choose between overlapping objects under a tap,
        /// adding the component when missing. A Deco gets 2, or 10 while visiting, and a floor Deco
        /// always gets 1; a Factory gets 5 once its completed count for the current farm user is
        /// above zero, else 4; Livestock gets 6 while in progress, else 7; unlisted types get 0.
        /// </summary>
        public void SetPriority()
        {
            int value = (!User.Instance.IsVisiting) ? 2 : 10;
            WorldHitPriority worldHitPriority = NGUITools.AddMissingComponent<WorldHitPriority>(base.gameObject);
            switch (this.Data.Type)
            {
                case FacilityType.Deco:
                    {
                        worldHitPriority.value = value;
                        if (this.Data.DecoType == DecoType.Floor)
                        {
                            worldHitPriority.value = 1;
                            return;
                        }
                        return;
                    }
                case FacilityType.House:
                case FacilityType.Storage:
                    {
                        worldHitPriority.value = 2;
                        return;
                    }
                case FacilityType.Field:
                    {
                        worldHitPriority.value = 8;
                        return;
                    }
                case FacilityType.Factory:
                    {
                        worldHitPriority.value = ((this.Model.GetCompletedCount(User.Instance.CurrentFarmUser) <= 0) ? 4 : 5);
                        return;
                    }
                case FacilityType.FruitTree:
                case FacilityType.FruitBush:
                case FacilityType.Melvator:
                    {
                        worldHitPriority.value = 3;
                        return;
                    }
                case FacilityType.Cage:
                    {
                        worldHitPriority.value = 6;
                        return;
                    }
                case FacilityType.Livestock:
                    {
                        worldHitPriority.value = ((this.Model.GetLivestockState() != FacilityState.InProgress) ? 7 : 6);
                        return;
                    }
                case FacilityType.Treasure:
                    {
                        worldHitPriority.value = 12;
                        return;
                    }
                case FacilityType.Obstacle:
                    {
                        worldHitPriority.value = 1;
                        return;
                    }
                default:
                    {
                        worldHitPriority.value = 0;
                        return;
                    }
            }
        }

		/// <summary>
		/// Colour changes are skipped when no colour helper exists; this variant animates through
		/// the helper's Tween coroutine instead of setting the colour at once.
		/// </summary>
		protected virtual void ChangeTweenColor(Color changecolor)
		{
			if (null == this.color)
			{
				return;
			}
			base.StartCoroutine(this.color.Tween(changecolor));
		}

		public virtual void ChangeColor(Color newColor)
		{
			if (this.color == null)
			{
				return;
			}
			this.color.Set(newColor);
		}

		/// <summary>
		/// Tints the construction effect rather than the object; this has effect only while a
		/// workingBox with an Architecture component exists.
		/// </summary>
		public void ChangeArchitectureColor(Color color)
		{
			if (this.workingBox == null)
			{
				return;
			}
			Architecture component = this.workingBox.GetComponent<Architecture>();
			if (component != null)
			{
				component.ChangeColor(color);
			}
		}

		/// <summary>
		/// Dynamic-batch types need SetTranslucence on the batched helper, while other types take a
		/// plain colour with reduced alpha.
		/// </summary>
		public virtual void ChangeToTranslucence()
		{
			if (this.color == null)
			{
				return;
			}
			Color changeColor = new Color(1f, 1f, 1f, 0.37254903f);
			if (UnityUtils.BatchObjectManager.Instance.IsDynamicBatchType(this.Data.Type))
			{
				if (null != this.color as BatchedColorObject)
				{
					(this.color as BatchedColorObject).SetTranslucence(changeColor);
				}
			}
			else
			{
				this.color.Set(changeColor);
			}
		}

		/// <summary>
		/// NGUI press callback. Ignored before the farm loads and while this object is being
		/// dragged. In edit mode only press-down matters and it starts a group drag; outside edit
		/// mode press-down plays the bounce, arms the delayed popup and may start a long-press
		/// lift.
		/// </summary>
		protected void OnPress(bool state)
		{
			if (!Farm.Instance.IsFarmLoaded)
			{
				return;
			}
			if (this.IsDragging)
			{
				return;
			}
			if (Farm.Instance.EditModeMgr.IsOnEditMode())
			{
				// BasicObj objects below level 1 cannot be picked up in edit mode.
				if (this.Data.Type == FacilityType.BasicObj && this.Model.Level < 1)
				{
					return;
				}
				if (state)
				{
					if (Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor)
					{
						this.OnDraggingFloorEditStart();
					}
					else
					{
						this.OnDraggingEditStart();
					}
				}
				return;
			}
			else
			{
				if (!Tutorial.Tutorial.Instance.IsEnable(this))
				{
					return;
				}
				if (!state)
				{
					return;
				}
				if (!this.IsFloating)
				{
					// The press colour is applied only to grounded objects, so a floating object
					// keeps its landability tint.
					this.ChangeTweenColor(ColorObject.PressColor);
				}
				Farm.Instance.LatestTouchedObject = base.gameObject;
				if (this.Data == null)
				{
					Debug.LogError("Facility Data is null");
					return;
				}
				// Fields and fences get neither the bounce nor the delayed popup check.
				if (this.Data.Type != FacilityType.Field && this.Data.DecoType != DecoType.Fence)
				{
					if (!this.IsFloating)
					{
						Vector3 localScale = base.transform.localScale;
						// Squash to 0.8 over 0.2 seconds, then a bounce back to full height that
						// starts after a 0.2 second delay, so the two tweens run back to back.
						Holoville.HOTween.HOTween.To(base.transform, 0.2f, "localScale", new Vector3(localScale.x, 0.8f, localScale.z), false, Holoville.HOTween.EaseType.EaseOutCirc, 0f);
						Holoville.HOTween.HOTween.To(base.transform, 0.6f, "localScale", new Vector3(localScale.x, 1f, localScale.z), false, Holoville.HOTween.EaseType.EaseOutBounce, 0.2f);
					}
					// Clears any earlier deferral and records the press time that OpenPopup and
					// CheckDurationTimeForPopup compare against.
					this.openPopupState = false;
					this.startTimeOfHOTween = Time.time;
					base.StartCoroutine(this.CheckDurationTimeForPopup());
				}
				// When visiting another farm the press ends after the bounce, so nothing can be
				// lifted or moved.
				if (User.Instance.IsVisiting)
				{
					return;
				}
				FloatingUI.Instance.HideAll();
				Farm.Instance.LandOthers(this);
				FarmUI.Instance.Hide();
				if (this.BuildState == FacilityState.Disabled)
				{
					return;
				}
				if (this.Data.Type == FacilityType.BasicObj && this.Model.Level < 1)
				{
					return;
				}
				// A long-press lift needs a grounded object that is not already pressed, a
				// MoveLevel above zero that is at or below the player's level, and a single touch;
				// an object that is already floating is grabbed straight away instead.
				if (!this.IsFloating && !this.IsPressed && this.Data.MoveLevel > 0 && this.Data.MoveLevel <= (int)User.Instance.Info.Level && Input.touchCount <= 1)
				{
					this.openPopupState = false;
					base.StartCoroutine(this.Floating());
				}
				else if (this.IsFloating)
				{
					base.StartCoroutine(this.Dragging());
				}
				return;
			}
		}

        /// <summary>
        /// NGUI click callback, ignored while visiting. In edit mode the click is passed to the
        /// edit manager and a placed, non-stored object is flagged as moving; otherwise the action
        /// depends on BuildState and the camera then centres on the object.
        /// </summary>
        protected void OnClick()
        {
            if (User.Instance.IsVisiting)
            {
                return;
            }
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                if (this.Data.Type == FacilityType.BasicObj && this.Model.Level < 1)
                {
                    return;
                }
                Farm.Instance.EditModeMgr.OnClickFacility(this);
                if (!string.IsNullOrEmpty(this.ObjectId) && !this.Model.IsStored)
                {
                    this.IsMoving = true;
                }
                return;
            }
            else
            {
                if (this.IsFloating)
                {
                    return;
                }
                this.PlaySoundByClick();
                FarmUI.Instance.IsCashUsageAlerted = false;
                // Idle opens the popup, a running build shows progress, and a finished build is
                // activated; other states only play the sound and move the camera.
                switch (this.BuildState)
                {
                    case FacilityState.Idle:
                        {
                            if (Tutorial.Tutorial.Instance.IsEnable(this))
                            {
                                this.OpenPopup();
                            }
                            break;
                        }
                    case FacilityState.InProgress:
                        {
                            this.ShowProgress();
                            break;
                        }
                    case FacilityState.Complete:
                        {
                            this.Activate();
                            break;
                        }
                }
                MainCamera.Instance.MoveCamera(base.gameObject.transform.position, FloatingType.Menu, false);
                return;
            }
        }

        /// <summary>
        /// Retry for a popup that OpenPopup deferred: after 0.2 seconds it opens only if a deferral
        /// happened, the object was not lifted, it is still the last touched object and no UI
        /// window is open. Clearing LatestTouchedObject stops a second open.
        /// </summary>
        private IEnumerator CheckDurationTimeForPopup()
        {
            yield return new WaitForSeconds(0.2f);
            if (this.openPopupState && !this.IsFloating && Farm.Instance.LatestTouchedObject == base.gameObject && UIManager.Instance.GetOpenUICount() == 0)
            {
                this.OpenPopup();
                Farm.Instance.LatestTouchedObject = null;
            }
            yield break;
        }

        public void Rotate()
        {
            // Toggling repositions at the current floating cell through the setter; landability is
            // then re-checked with no drag offset, the fruit-tree helper object is moved and any
            // storage indicator is flipped to match.
            this.IsRotate = !this.IsRotate;
            this.CheckLandable(0, 0);
            this.CheckFruitTreeHelpMelvator();
            ExpandStorageIndicator expandStorageIndicator = this.Indicator as ExpandStorageIndicator;
            if (expandStorageIndicator != null)
            {
                expandStorageIndicator.Flip();
            }
        }

        public void SetCallback(EventDelegate callback)
        {
            this.storeOrLandCallback = callback;
        }

        /// <summary>
        /// Both flags are reset before the CanStore check. SRare and Landmark objects that another
        /// facility is using for time reduction are refused with an alert and dropped back in
        /// place; otherwise the object stops floating and the server store runs.
        /// </summary>
        public void Store()
        {
            this.IsMoving = false;
            this.IsDuringstore = true;
            if (!this.CanStore())
            {
                this.IsDuringstore = false;
                return;
            }
            if (this.Data.Rank == Deco_Rank.SRare || this.Data.DecoType == DecoType.Landmark)
            {
                if (!string.IsNullOrEmpty(this.Model.TimeReduceFacilityObjectId))
                {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null)
                    {
                        alertUI.Show(L.Get("Store.No.By.Facility", true));
                    }
                    this.IsDuringstore = false;
                    this.Land();
                    return;
                }
            }
            this.IsFloating = false;
            base.StartCoroutine(this.StoreAsync());
        }

        /// <summary>
        /// Shows the blocking indicator for FacilityType.Melvator (RemoveFacility hides it) and
        /// unlinks fences before the request, so neighbours stop connecting to this piece. Local
        /// removal happens only in the success callback, through RemoveFacility.
        /// </summary>
        public IEnumerator StoreAsync()
        {
            if (this.Data.Type == FacilityType.Melvator)
            {
                UIManager.Instance.ShowIndicator();
            }
            if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
            {
                Farm.Instance.HideGrid();
            }
            Fence fence = base.GetComponent<Fence>();
            if (null != fence)
            {
                fence.Unlink();
            }
            var helper = new ActionHelper<ResponseBase>(
                new FacilityStoreAction(User.Instance.Context, this.ObjectId)
                {
                    GameObject = base.gameObject
                }, false, false
            );
            yield return helper.StartCoroutine((Func<ResponseBase, bool>)((ResponseBase response) =>
                    {
                        StartCoroutine(RemoveFacility());
                        return true;
                    }), null, false
            );
            yield break;
        }

        /// <summary>
        /// Removal runs in a fixed order: terrain cells at the committed position, selection marks,
        /// farm registry, then a 0.4 second shrink with effects. The install counter, DP and the
        /// one-shot callback are updated about 0.4 seconds later, and destroying the GameObject
        /// comes last, so the callback runs while the object still exists.
        /// </summary>
        private IEnumerator RemoveFacility()
        {
            if (this.Data.Type == FacilityType.Melvator)
            {
                UIManager.Instance.HideIndicator();
                Melvator.Farm.Unit.FarmMelvator component = base.GetComponent<Melvator.Farm.Unit.FarmMelvator>();
                if (component != null && Farm.Instance.MelvatorManager.Contains(component))
                {
                    Farm.Instance.MelvatorManager.Remove(component);
                }
            }
            Farm.Instance.Terrain.RemoveFacility(this.ObjectId, this.Col, this.Row);
            FloatingUI.Instance.building.Hide();
            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);
            Farm.Instance.RemoveFacilityObject(this.Model, this.Data);
            this.Model.IsStored = true;
            Holoville.HOTween.HOTween.To(base.transform, 0.4f, "localScale", Vector3.zero, false, Holoville.HOTween.EaseType.EaseInCirc, 0f);
            if (this.Data.Type != FacilityType.Melvator)
            {
                Effect.Effect.Create("ID16.prefab", base.transform.position);
            }
            yield return new WaitForSeconds(0.25f);
            this.Model.IsStored = true;
            if (this.Data.Type != FacilityType.Melvator)
            {
                // The fly-to-button effect needs the "BtnDeco" child of the home container;
                // without it the effect is skipped.
                Transform transform = FarmUI.Instance.homeContainer.transform.Find("BtnDeco");
                if (null != transform)
                {
                    UIEffect.Create("DecoStore", base.gameObject, transform.gameObject);
                }
            }
            yield return new WaitForSeconds(0.15f);
            this.Model.IsStored = true;
            if (this.Data.Type == FacilityType.Deco)
            {
                Deco deco = base.GetComponent<Deco>();
                if (null != deco)
                {
                    deco.ClearButterfly();
                }
                FarmUI.Instance.bottom.UpdateInstalledDeco(-1, this.Data.DecoType);
            }
            else if (this.Data.Type == FacilityType.Melvator)
            {
                FarmUI.Instance.bottom.UpdateInstalledMelvator(-1);
            }
            // DP decreases by the same GetDP amount that placement adds.
            FarmUI.Instance.bottom.UpdateDP(-1, this.GetDP());
            if (this.storeOrLandCallback != null)
            {
                this.storeOrLandCallback.Execute();
            }
            this.storeOrLandCallback = null;
            this.IsDuringstore = false;
            Farm.Instance.EditModeMgr.ClearAllEdit(false, false);
            UnityEngine.Object.Destroy(base.gameObject);
            yield break;
        }

        /// <summary>
        /// DP value of this placed object: Data.GreenPoint plus any landmark bonus the user holds
        /// for this ObjectId, for example 5 plus a landmark 3 gives 8.
        /// </summary>
        public int GetDP()
        {
            int num = this.Data.GreenPoint;
            LandmarkData landmarkData = null;
            if (User.Instance.TryGetLandmarkData(this.ObjectId, out landmarkData))
            {
                num += landmarkData.GreenPoint;
            }
            return num;
        }

        /// <summary>
        /// Restores the resting colour: translucent when translucence edit mode applies to this
        /// type, white plus the original materials for batched types, otherwise plain white.
        /// </summary>
        public virtual void ChangeNormalColor()
        {
            if (this.color == null)
            {
                return;
            }
            if (Farm.Instance.EditModeMgr.IsOnTranslucenceMode() && EditModeBase.IsTranslucenceType(this.Data))
            {
                this.ChangeToTranslucence();
            }
            else if (UnityUtils.BatchObjectManager.Instance.IsDynamicBatchType(this.Data.Type))
            {
                BatchedColorObject batchedColorObject = this.color as BatchedColorObject;
                if (null != batchedColorObject)
                {
                    batchedColorObject.Set(Color.white);
                    batchedColorObject.SetRenderersOriginalMaterial();
                }
            }
            else
            {
                this.color.Set(Color.white);
            }
        }
        /// <summary>
        /// Drops a floating object at the floating cell. It returns true only when a land request
        /// was started for an owned object; a purchase attempt, a snap-back or a discard all return
        /// false. It returns false at once when the object is not floating or a store is running.
        /// </summary>
        public virtual bool Land()
        {
            if (!this.IsFloating || this.IsDuringstore)
            {
                return false;
            }
            this.IsPressed = false;
            this.IsFloating = false;
            this.IsDragging = false;
            bool result = false;
            this.ChangeNormalColor();
            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);
            FloatingUI.Instance.building.Hide();
            if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
            {
                Farm.Instance.HideGrid();
            }
            if (this.HasOwnerShip)
            {
                // Owned and landable: the server decides, and LandAsync commits the new cell on
                // success.
                if (User.Instance.IsLandable(this.floatingCol, this.floatingRow, this.ColSize, this.RowSize, this.ObjectId, this.Data))
                {
                    base.StartCoroutine(this.LandAsync());
                    result = true;
                    Effect.Effect.Create("ID16.prefab", base.transform.position);
                }
                else if (this.Model.IsStored)
                {
                    Fence fence = base.GetComponent<Fence>();
                    if (null != fence)
                    {
                        fence.Unlink();
                    }
                    Farm.Instance.Terrain.RemoveFacility(this.ObjectId, this.Col, this.Row);
                    UnityEngine.Object.Destroy(base.gameObject);
                }
                else
                {
                    // A placed object dropped on a blocked spot snaps back: the floating cell is
                    // reset first because the rotation setter positions from it, and fences relink
                    // at the old spot.
                    this.floatingCol = this.Col;
                    this.floatingRow = this.Row;
                    this.IsRotate = this.prevRotate;
                    base.transform.position = Coordinate.CalcStructPosition(this.Col, this.Row, this.ColSize, this.RowSize);
                    Fence fence = base.GetComponent<Fence>();
                    if (null != fence)
                    {
                        fence.UpdateLink(false);
                    }
                }
            }
            else if (User.Instance.IsLandable(this.floatingCol, this.floatingRow, this.ColSize, this.RowSize, this.ObjectId, this.Data))
            {
                // Not owned and landable: the buy flow starts, and ContinueBuy or CancelBuy is
                // called back when it resolves.
                this.isTryingBuy = true;
                CommonHelper.TryBuyFacility(this.DataId, new BuyResourceUI.CallbackDelegate(this.ContinueBuy), new BuyResourceUI.CallbackDelegate(this.CancelBuy));
                Effect.Effect.Create("ID16.prefab", base.transform.position);
            }
            else
            {
                // A purchase dropped on a blocked spot is thrown away and the bottom bar returns.
                Fence fence = base.GetComponent<Fence>();
                if (null != fence)
                {
                    fence.Unlink();
                }
                Farm.Instance.Terrain.RemoveFacility(this.ObjectId, this.Col, this.Row);
                UnityEngine.Object.Destroy(base.gameObject);
                if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
                {
                    Farm.Instance.HideGrid();
                }
                FarmUI.Instance.bottom.SlideUp();
            }
            // Cage livestock resume walking on every path, including the ones that destroy the
            // cage.
            this.LandLivestocks();
            this.IsMoving = false;
            return result;
        }

        /// <summary>
        /// The dataId argument is not used; the buy always uses this object's own DataId and
        /// floating cell.
        /// </summary>
        public void ContinueBuy(string dataId)
        {
            base.StartCoroutine(this.FacilityBuyAsync());
        }

        /// <summary>
        /// Abandons a purchase or a rejected land: fences unlink, the edit selection is cleared,
        /// the home UI returns and the object is destroyed. LandAsync's failure handler also calls
        /// it.
        /// </summary>
        public void CancelBuy(string dataId)
        {
            Fence component = base.GetComponent<Fence>();
            if (null != component)
            {
                component.Unlink();
            }
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                Farm.Instance.EditModeMgr.ClearSelectedList();
            }
            FarmUI.Instance.homeContainer.gameObject.SetActive(true);
            UnityEngine.Object.Destroy(base.gameObject);
        }

		/// <summary>
		/// Sends the land request for an owned object. The previous cell and stored flag are
		/// captured before the request because the success handler replaces Model; for
		/// FacilityType.Melvator the floating cell is taken as the previous cell.
		/// </summary>
		protected IEnumerator LandAsync()
		{
			bool isStored = this.Model.IsStored;
			int prevCol = this.Col;
			int prevRow = this.Row;
			if (this.Data.Type == FacilityType.Melvator)
			{
				prevCol = this.floatingCol;
				prevRow = this.floatingRow;
			}
			// In edit mode the other selected objects are excluded from the server's overlap test,
			// so members of a moving group do not block each other.
			HashSet<string> exceptObjectId = (!Farm.Instance.EditModeMgr.IsOnEditMode()) ? null : StaticObjects.Instance.FacilitySelectedObjectId;
			// Distinguishes moving a placed object from placing a stored one; it decides between
			// OnMoveFacility and OnAddFacility below.
			bool isLanded = Farm.Instance.Terrain.Facilities.ContainsKey(this.ObjectId) && !isStored;
			FacilityLandAction action = new FacilityLandAction(User.Instance.Context, this.ObjectId, this.DataId, this.IsRotate, this.floatingCol, this.floatingRow, exceptObjectId);
			
			var helper = new ActionHelper<ResponseBase>(action, false, false);
			yield return helper.StartCoroutine(delegate(ResponseBase response)
			{
				SoundManager.Instance.PlaySound("situate_object.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
				// The success handler reloads the model the action updated, then moves the terrain
				// entry from the captured previous cell to the newly committed one.
				this.Model = User.Instance.Facility[this.ObjectId];
				int col = this.Col;
				int row = this.Row;
				Farm.Instance.Terrain.RemoveFacility(this.ObjectId, prevCol, prevRow);
				Farm.Instance.Terrain.AddFacility(this.ObjectId, this, col, row);
				if (this.DataId == Define.MelvatorFactoryId)
				{
					this.InitWalkable();
				}
				if (this.storeOrLandCallback != null)
				{
					this.storeOrLandCallback.Execute();
				}
				this.storeOrLandCallback = null;
				// Only a stored item coming back into the farm changes install counters and DP and
				// shows the event effect.
				if (isStored)
				{
					if (this.Data.Type == FacilityType.Deco)
					{
						FarmUI.Instance.bottom.UpdateInstalledDeco(1, this.Data.DecoType);
					}
					else if (this.Data.Type == FacilityType.Melvator)
					{
						FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
					}
					DropItem.EarnDP(this.GetDP(), base.gameObject);
					this.ShowEventEffect();
					FarmUI.Instance.bottom.deco.ClearTabNewCount(this.DataId);
					FarmUI.Instance.bottom.SlideUp();
				}
				EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;
				if (editModeMgr.IsOnEditMode())
				{
					// The first floor-type placement in floor edit mode switches on continue-land
					// mode.
					if (editModeMgr.CurModeState == EditModeState.Floor && EditModeBase.IsFloorType(this.Data) && !editModeMgr.FloorMode.isContinueLandMode && !isLanded)
					{
						editModeMgr.FloorMode.isContinueLandMode = true;
					}
					if (!EditModeBase.IsFloorType(this.Data))
					{
						if (isLanded)
						{
							editModeMgr.OnMoveFacility(this);
						}
						else
						{
							editModeMgr.OnAddFacility(this);
						}
					}
				}
				return true;
			}, delegate(ResponseBase response)
			{
				if (response.Result == ResultType.DecoMaxLimit)
				{
					FloatingMessage.Create(L.Get("Limit.Land.Deco", true));
					this.CancelBuy(null);
					return true;
				}
				if (response.Result == ResultType.FenceRoadMaxLimit)
				{
					FloatingMessage.Create(L.Get("Limit.Land.Fence", true));
					this.CancelBuy(null);
					return true;
				}
				if (response.Result == ResultType.FloorLandMaxLimit)
				{
					FloatingMessage.Create(L.Get("Limit.Land.Floor", true));
					this.CancelBuy(null);
					return true;
				}
				if (response.Result == ResultType.NotEnoughGreenPoint)
				{
					this.CancelBuy(null);
					DPConfirmUI dpconfirmUI = UIManager.Instance.Open<DPConfirmUI>();
					if (dpconfirmUI != null)
					{
						dpconfirmUI.Init(this.DataId);
					}
					return true;
				}
				return false;
			}, false);
			yield break;
		}

		/// <summary>
		/// Adds a halo and a floating message only while the harvest event is in its Main state and
		/// this DataId counts as a boost deco for that event number.
		/// </summary>
		private void ShowEventEffect()
		{
			EventInfo harvestInfo = User.Instance.HarvestInfo;
			if (harvestInfo.State != Melvator.Struct.EventState.Main)
			{
				return;
			}
			if (!Melvator.Util.Event.IsBoostDeco(this.Model.DataId, harvestInfo.Number))
			{
				return;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(Assets.Load<GameObject>("Effect/HaloEffect.prefab")) as GameObject;
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = new Vector3(-1.5f, 1.5f, -1.5f);
			FloatingMessage.Create(L.Get("Event.BoostDeco.FloatingMsg", true), base.gameObject);
		}

		/// <summary>
		/// Buys the object at the floating cell. Timed objects show the waiting-for-network visuals
		/// first; the success handler then commits the cell, takes the new ObjectId and model,
		/// registers with the terrain and starts construction or activation through OnBuy.
		/// </summary>
		private IEnumerator FacilityBuyAsync()
		{
			if (this.Data.BuildTime > 0)
			{
				this.BuildState = FacilityState.WaitNetwork;
			}
			this.waitServerBuy = true;
			ActionHelper<ResponseBuyFacility> helper = new ActionHelper<ResponseBuyFacility>(new FacilityBuyAction(User.Instance.Context, this.DataId, this.IsRotate, this.floatingCol, this.floatingRow)
			{
				GameObject = base.gameObject
			}, false, !Melvator.Tutorial.Tutorial.Instance.IsEnable(null));
			// Runs on the server response before the success handler; it clears waitServerBuy and,
			// when the progress panel is already open for this object, wires the instant-complete
			// button that ShowProgress skipped.
			helper.ServerCallback = delegate(ResponseBuyFacility response)
			{
				if (response.IsError())
				{
					return;
				}
				this.waitServerBuy = false;
				if (this.HasFloatingUI)
				{
					FloatingProgress progress = FloatingUI.Instance.progress;
					progress.OnInstantComplete = new EventDelegate(new EventDelegate.Callback(this.OnInstantActivate));
				}
			};
			yield return helper.StartCoroutine(delegate(ResponseBuyFacility response)
			{
				// The cell is written into the model before Model is replaced by the server's
				// entry, and the terrain registration then uses the server's Col and Row.
				this.SetColRow(this.floatingCol, this.floatingRow);
				this.ObjectId = helper.Response.objectId;
				this.HasOwnerShip = true;
				this.Model = User.Instance.Facility[this.ObjectId];
				Farm.Instance.Terrain.AddFacility(this.ObjectId, this, this.Col, this.Row);
				this.OnBuy(helper.Response);
				this.ShowEventEffect();
				if (this.Data.Type == FacilityType.Deco)
				{
					FarmUI.Instance.bottom.UpdateInstalledDeco(1, this.Data.DecoType);
				}
				DropItem.EarnDP(this.GetDP(), base.gameObject);
				EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;
				bool flag = false;
				if (editModeMgr.IsOnEditMode())
				{
					// A floor bought in floor edit mode plays one price effect per PriceInfo
					// entry, each destroyed after 1 second, then lands and tries to create the
					// next floating floor from this one; when none can be created floating ends
					// and the home UI returns.
					if (editModeMgr.CurModeState == EditModeState.Floor && EditModeBase.IsFloorType(this.Data))
					{
						EditModeFloor floorMode = editModeMgr.FloorMode;
						floorMode.isContinueLandMode = true;
						floorMode.isContinueLandModeWithPurchase = true;
						GameObject original = Assets.Load<GameObject>(string.Format("UI/Prefab/UIEffect/FloorBuy.prefab", new object[0]));
						if (original != null && response.PriceInfo != null)
						{
							for (int i = 0; i < response.PriceInfo.Count; i++)
							{
								GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
								FloorBuyEffect component = gameObject.GetComponent<FloorBuyEffect>();
								if (component != null)
								{
									component.Init(base.transform.position, response.PriceInfo[i]);
								}
								UnityEngine.Object.Destroy(gameObject, 1f);
							}
						}
						editModeMgr.OnLandFacility(this);
						editModeMgr.ClearAllEdit(false, true);
						Facility facility = null;
						bool floorCreated = floorMode.CreateFloatingFloor(out facility, this);
						if (!floorCreated)
						{
							floorMode.LandFloating();
							floorMode.EndFloating();
							FarmUI.Instance.homeContainer.gameObject.SetActive(true);
						}
						else
						{
							flag = true;
							editModeMgr.OnClickFacility(facility);
							FarmUI.Instance.homeContainer.gameObject.SetActive(false);
						}
						FarmUI.Instance.bottom.SlideDown();
					}
					if (!EditModeBase.IsFloorType(this.Data))
					{
						Farm.Instance.EditModeMgr.OnAddFacility(this);
					}
				}
				// The bottom bar slides back up unless the purchase limit for this DataId is
				// reached or a new floating floor was just created.
				if (!User.Instance.IsFacilityLimit(this.DataId) && !flag)
				{
					FarmUI.Instance.bottom.SlideUp();
				}
				SoundManager.Instance.PlaySound("situate_object.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
				return true;
			}, delegate(ResponseBuyFacility response)
			{
				if (response.Result == ResultType.DecoMaxLimit)
				{
					FloatingMessage.Create(L.Get("Limit.Land.Deco", true));
					return true;
				}
				if (response.Result == ResultType.FenceRoadMaxLimit)
				{
					FloatingMessage.Create(L.Get("Limit.Land.Fence", true));
					return true;
				}
				if (response.Result == ResultType.FloorLandMaxLimit)
				{
					FloatingMessage.Create(L.Get("Limit.Land.Floor", true));
					return true;
				}
				if (response.Result == ResultType.NotEnoughGreenPoint)
				{
					DPConfirmUI dpconfirmUI = UIManager.Instance.Open<DPConfirmUI>();
					if (dpconfirmUI != null)
					{
						dpconfirmUI.Init(this.DataId);
					}
					return true;
				}
				Farm.Instance.Reconnect();
				return false;
			}, false);
			// Outside the tutorial the wait flag is cleared whatever the outcome; inside it, only
			// a successful response clears it.
			if (!Melvator.Tutorial.Tutorial.Instance.IsEnable(null))
			{
				this.waitServerBuy = false;
			}
			this.isTryingBuy = false;
			// A successful purchase of the special storage refreshes the monthly event quests and
			// redraws their farm object.
			if (this.DataId == Define.SpecialStorageId && !helper.Response.IsError())
			{
				ActionHelper<ResponseQuestList> questHelper = new ActionHelper<ResponseQuestList>(new EventQuestMonthlyNewAction(User.Instance.Context)
				{
					GameObject = base.gameObject
				}, false, false);
				yield return questHelper.StartCoroutine(delegate(ResponseQuestList response)
				{
					User.Instance.EventQuestMonthly = response.EventQuestMonthly;
					if (Farm.Instance.MonthlyQuestObject != null)
					{
						Farm.Instance.MonthlyQuestObject.DrawMonthlyQuestObject();
					}
					return true;
				}, null, false);
			}
			yield break;
		}

		/// <summary>
		/// A response for a different object id destroys this object. Objects without build time
		/// are activated in the model at once; others start construction polling.
		/// </summary>
		protected void OnBuy(ResponseObjectId res)
		{
			if (this.ObjectId != res.objectId)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			if (this.Data.BuildTime == 0)
			{
				this.Model.Activate();
			}
			else
			{
				base.StartCoroutine(this.Constructing());
			}
		}

		/// <summary>
		/// Polls the remaining build time once per second. It stops silently if the model level
		/// rises above zero, which happens when the object was activated elsewhere; when the time
		/// reaches zero it switches to Complete visuals and closes the progress panel.
		/// </summary>
		protected IEnumerator Constructing()
		{
			this.BuildState = FacilityState.InProgress;
			for (;;)
			{
				if (this.Model.Level > 0)
				{
					yield break;
				}
				int remains = this.UpdateProgress();
				if (remains <= 0)
				{
					break;
				}
				yield return new WaitForSeconds(1f);
			}
			this.BuildState = FacilityState.Complete;
			this.HideProgress();
			yield break;
		}

		/// <summary>
		/// Long-press detection. Releasing, moving the pointer 30 screen pixels or more, or lazy
		/// loading cancels it; after 0.2 seconds a progress arrow appears, and at 0.5 seconds the
		/// object lifts and dragging starts after a short 0.1 second pause.
		/// </summary>
		protected virtual IEnumerator Floating()
		{
			if (!Tutorial.Tutorial.Instance.IsEnable(null))
			{
				yield break;
			}
			bool showArrow = false;
			float passedTime = 0f;
			float delayTime = 0.2f;  
			float completeTime = 0.5f;  
			this.IsPressed = true;
			
			Vector3 startPosition = Input.mousePosition;
			
			while (this.IsPressed)
			{
				if (Input.GetMouseButtonUp(0) || Vector3.Distance(startPosition, Input.mousePosition) >= 30f || Farm.Instance.isLazyLoading)
				{
					break;
				}
				passedTime += Time.deltaTime;
				if (passedTime >= completeTime)
				{
					this.IsFloating = true;
					this.prevRotate = this.IsRotate;
					SoundManager.Instance.PlaySound("se074_object_leaveground.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);

					yield return new WaitForSeconds(0.1f);
					Farm.Instance.CurMovingFacility = this;
					this.IsMoving = true;
					base.StartCoroutine(this.Dragging());
					break;
				}
				
				if (passedTime >= delayTime && !showArrow)
				{
					showArrow = true;
					FloatingUI.Instance.HideAll();
					FloatingUI.Instance.arrow.Show(base.gameObject, startPosition, completeTime);
				}
				yield return null;
			}
			
			// Runs on every exit, including after a successful lift, so the arrow never outlives
			// the press.
			FloatingUI.Instance.arrow.Hide();
			this.IsPressed = false;
			yield break;
		}

		/// <summary>
		/// Started by name from Dragging so a button release clears IsDragging even while Dragging
		/// is waiting in an edge-scroll yield.
		/// </summary>
		public IEnumerator CheckDraggingState()
		{
			for (;;)
			{
				if (Input.GetMouseButtonUp(0))
				{
					this.IsDragging = false;
					break;
				}
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Makes the object follow the pointer, keeping the grab offset between the pointer cell
		/// and the object origin. Example: origin col 10, pointer at col 12 gives delta -2, so a
		/// pointer at col 15 draws the object at 13. Ends on release or a second touch.
		/// </summary>
		protected virtual IEnumerator Dragging()
		{
			base.StartCoroutine("CheckDraggingState");
			this.IsDragging = true;
			MainCamera.Instance.Hold();
			FloatingUI.Instance.building.Show(base.gameObject);
			Farm.Instance.ShowGrid();
			this.DraggingLivestocks();
			// The offset is measured once from the floating cell before the pointer cell
			// overwrites it, so it stays constant through the drag.
			int orignalFloatingCol = this.floatingCol;
			int originalFloatingRow = this.floatingRow;
			Coordinate.GetIndexByScreenPoint(Input.mousePosition, out this.floatingCol, out this.floatingRow);
			int prevFloatingCol = this.floatingCol;
			int prevFloatingRow = this.floatingRow;
			int deltaFloatingCol = orignalFloatingCol - this.floatingCol;
			int deltaFloatingRow = originalFloatingRow - this.floatingRow;
			bool isFirstDragging = true;
			bool isMultiTouched = false;
			Fence fence = base.GetComponent<Fence>();
			if (!FloatingUI.Instance.building.IsActive())
			{
				// Build-state UI is hidden only when the building floating panel is not active,
				// and restored on the same condition after the loop.
				FarmUI.Instance.SetVisibleUIForBuildState(false);
			}
			while (this.IsDragging)
			{
				if (Input.GetMouseButtonUp(0))
				{
					break;
				}
				if (Input.touchCount >= 2)
				{
					isMultiTouched = true;
					break;
				}
				Vector3 xzintersect = Coordinate.GetXZIntersectByScreenPoint(Input.mousePosition);
				Coordinate.GetIndexByXZIntersect(xzintersect, out this.floatingCol, out this.floatingRow);
				if (!isFirstDragging)
				{
					// The moving sound plays only when the pointer changes cell after the first
					// frame, first through the sound pool and otherwise as a normal effect at
					// lower volume.
					if (prevFloatingCol != this.floatingCol || prevFloatingRow != this.floatingRow)
					{
						if (null == SoundManager.Instance.PlaySoundByPool("se075_object_moving.ogg"))
						{
							SoundManager.Instance.PlaySound("se075_object_moving.ogg", SoundType.E_EFFECT_TYPE, null, 0.4f, false, false, true);
						}
					}
				}
				isFirstDragging = false;
				prevFloatingCol = this.floatingCol;
				prevFloatingRow = this.floatingRow;
				base.transform.position = Coordinate.CalcStructPosition(this.floatingCol + deltaFloatingCol, this.floatingRow + deltaFloatingRow, this.ColSize, this.RowSize);
				// Pointer within 15% of a screen edge pans the camera by 0.12 along a grid
				// diagonal each frame; x is tested first, so a corner pans on x only.
				Vector3 viewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				float delta = 0.001f;
				float move = 0.12f;
				if (viewport.x <= 0.15f)
				{
					MainCamera.Instance.MoveBy(new Vector3(-move, 0f, move), delta);
					yield return new WaitForSeconds(delta);
				}
				else if (viewport.x >= 0.85f)
				{
					MainCamera.Instance.MoveBy(new Vector3(move, 0f, -move), delta);
					yield return new WaitForSeconds(delta);
				}
				else if (viewport.y <= 0.15f)
				{
					MainCamera.Instance.MoveBy(new Vector3(-move, 0f, -move), delta);
					yield return new WaitForSeconds(delta);
				}
				else if (viewport.y >= 0.85f)
				{
					MainCamera.Instance.MoveBy(new Vector3(move, 0f, move), delta);
					yield return new WaitForSeconds(delta);
				}
				if (null != fence)
				{
					fence.UpdateLink(false);
				}
				Farm.Instance.EditModeMgr.UpdateSelectedMarks(this, deltaFloatingCol, deltaFloatingRow);
				this.CheckLandable(deltaFloatingCol, deltaFloatingRow);
				yield return null;
			}
			if (!FloatingUI.Instance.building.IsActive())
			{
				FarmUI.Instance.SetVisibleUIForBuildState(true);
			}
			// The offset is folded into the floating cell after the loop, so floatingCol and
			// floatingRow again name the object origin that Land checks.
			this.floatingCol += deltaFloatingCol;
			this.floatingRow += deltaFloatingRow;
			if (null != fence)
			{
				fence.UpdateLink(false);
			}
			// A second touch always lands. Otherwise only purchases and stored items land on
			// release; a placed object stays floating for the building panel to confirm or rotate.
			if (isMultiTouched)
			{
				this.Land();
			}
			else
			{
				if (!this.HasOwnerShip)
				{
					this.Land();
				}
				if (this.Model.IsStored)
				{
					this.Land();
				}
			}
			this.IsDragging = false;
			MainCamera.Instance.Release();
			yield break;
		}

		/// <summary>
		/// Tests the floating cell plus the given offset, ignoring the current edit selection, and
		/// tints the object white or with the not-landable colour to match.
		/// </summary>
		private bool CheckLandable(int deltaCol, int deltaRow)
		{
			bool flag = User.Instance.IsLandable(this.floatingCol + deltaCol, this.floatingRow + deltaRow, this.ColSize, this.RowSize, this.ObjectId, StaticObjects.Instance.FacilitySelectedObjectId, this.Data);
			Color newColor = (!flag) ? ColorObject.NotLandableColor : Color.white;
			this.ChangeColor(newColor);
			return flag;
		}

		protected void Activate()
		{
			base.StartCoroutine(this.ActivateAsync());
		}

		/// <summary>
		/// Activates on the server and, on success, reloads the model and plays the Idle finish
		/// animation.
		/// </summary>
		private IEnumerator ActivateAsync()
		{
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new FacilityActivateAction(User.Instance.Context, this.ObjectId)
			{
				GameObject = base.gameObject
			}, false, !Melvator.Tutorial.Tutorial.Instance.IsEnable(null));
			yield return helper.StartCoroutine(delegate(ResponseBase response)
			{
				this.Model = User.Instance.Facility[this.ObjectId];
				this.BuildState = FacilityState.Idle;
				return true;
			}, null, false);
			yield break;
		}

		/// <summary>
		/// Defers when called within 0.2 seconds of the press or for an object that was not the
		/// last touched, leaving CheckDurationTimeForPopup to open it. Only House and Storage open
		/// windows; a storage with an indicator also presses the storage window's button.
		/// </summary>
		private void OpenPopup()
		{
			if (Time.time - this.startTimeOfHOTween < 0.2f || Farm.Instance.LatestTouchedObject != base.gameObject)
			{
				this.openPopupState = true;
				return;
			}
			switch (this.Data.Type)
			{
			case FacilityType.House:
				{
					AchievementUI achievementUI = UIManager.Instance.Open<AchievementUI>();
					if (null != achievementUI)
					{
						achievementUI.Show(achievementUI.SelectedTab, false);
					}
					break;
				}
			case FacilityType.Storage:
				if (this.Data.Id == Define.SpecialStorageId)
				{
					UIManager.Instance.Open<StorageSpecialUI>();
				}
				else
				{
					StorageUI storageUI = UIManager.Instance.Open<StorageUI>();
					if (null != storageUI)
					{
						storageUI.Show(this.DataId);
						if (this.Indicator != null)
						{
							storageUI.OnBtn();
						}
					}
				}
				break;
			}
		}

        /// <summary>
        /// Takes over the shared progress panel for this object and fills it straight away; the
        /// instant-complete hook is wired here only when no buy response is pending.
        /// </summary>
        public void ShowProgress()
        {
            this.HasFloatingUI = true;
            FloatingProgress progress = FloatingUI.Instance.progress;
            progress.Show(base.gameObject, L.Facility(this.DataId));
            progress.SetInterruptCallback(new UICallback(this.HideProgress));
            if (!this.waitServerBuy)
            {
                progress.OnInstantComplete = new EventDelegate(new EventDelegate.Callback(this.OnInstantActivate));
            }
            this.UpdateProgress();
        }

        /// <summary>
        /// Remaining time is BuildTime minus the time since CreateAt, clamped at zero. Example:
        /// BuildTime 600, CreateAt 1000, now 1150 gives 450 remaining and a bar at 0.25.
        /// Constructing relies on the return value to finish.
        /// </summary>
        private int UpdateProgress()
        {
            long createAt = this.Model.CreateAt;
            int buildTime = this.Data.BuildTime;
            long timestamp = Timer.GetTimestamp();
            int elapsed = (int)(timestamp - createAt);
            int remains = buildTime - elapsed;
            if (remains < 0)
            {
                remains = 0;
            }
            if (this.HasFloatingUI)
            {
                FloatingProgress progress = FloatingUI.Instance.progress;
                progress.Time = remains;
                progress.Value = 1f - (float)remains / (float)buildTime;
            }
            return remains;
        }

        private void HideProgress()
        {
            if (!this.HasFloatingUI)
            {
                return;
            }
            this.HasFloatingUI = false;
            FloatingUI.Instance.progress.Hide();
        }

        /// <summary>
        /// Converts the remaining time to a cash cost. With double-click confirmation on and a
        /// positive cost, the first tap only shows an alert and arms the flag, and the next tap
        /// proceeds; too little of the checked currency opens the cash shop and disarms the flag.
        /// </summary>
        private void OnInstantActivate()
        {
            long createAt = this.Model.CreateAt;
            int buildTime = ConstData.Instance.Facility[this.DataId].BuildTime;
            long timestamp = Timer.GetTimestamp();
            int elapsed = (int)(timestamp - createAt);
            int remains = buildTime - elapsed;
            int cash = Calculator.TimeToCashValue(remains);
            if (cash > 0 && GameSettings.IsDoubleClickToUseCash && !FarmUI.Instance.IsCashUsageAlerted)
            {
                FloatingMessage.Create(L.Get("BuyAlert", true), FloatingUI.Instance.progress.btnComplete.gameObject);
                FarmUI.Instance.IsCashUsageAlerted = true;
                return;
            }
            if (!User.Instance.CheckCurrency("10200000", cash))
            {
                CashShopUI.OpenCashShop(null, "facility_activate");
                FarmUI.Instance.IsCashUsageAlerted = false;
                return;
            }
            base.StartCoroutine(this.OnInstantActivateAsync());
        }

        /// <summary>
        /// Remaining time is recomputed at send time, not taken from the earlier check. On success
        /// the object goes to Complete and then Activate chains on to Idle.
        /// </summary>
        private IEnumerator OnInstantActivateAsync()
        {
            int buildTime = ConstData.Instance.Facility[this.DataId].BuildTime;
            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - this.Model.CreateAt);
            int remains = buildTime - elapsed;
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new FacilityInstantCompleteAction(User.Instance.Context, this.ObjectId, this.DataId, remains)
            {
                GameObject = base.gameObject
            }, false, !Tutorial.Tutorial.Instance.IsEnable(null));
            yield return helper.StartCoroutine(delegate(ResponseBase response)
            {
                FarmUI.Instance.IsCashUsageAlerted = false;
                FloatingUI.Instance.progress.OnClickComplete();
                this.Model = User.Instance.Facility[this.ObjectId];
                this.BuildState = FacilityState.Complete;
                this.HideProgress();
                this.Activate();
                SoundManager.Instance.PlaySound("se004_factory_lvup.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
                return true;
            }, delegate (ResponseBase response)
            {
                FarmUI.Instance.IsCashUsageAlerted = false;
                return false;
            }, false);
            yield break;
        }

		public void UpdateModel(FacilityModel model)
		{
			this.Model = model;
		}

		/// <summary>
		/// Pauses walking for this cage's livestock that exist on the terrain, so they stay still
		/// while the cage moves; objects of other types are ignored.
		/// </summary>
		protected void DraggingLivestocks()
		{
			if (this.Data.Type != FacilityType.Cage)
			{
				return;
			}
			for (int i = 0; i < this.Model.Livestocks.Count; i++)
			{
				string key = this.Model.Livestocks[i];
				if (!Farm.Instance.Terrain.Facilities.ContainsKey(key))
				{
					continue;
				}
				Livestock livestock = Farm.Instance.Terrain.Facilities[key] as Livestock;
				if (null == livestock)
				{
					continue;
				}
				livestock.PauseWalk();
			}
		}

		public void LandLivestocks()
		{
			if (this.Data.Type != FacilityType.Cage)
			{
				return;
			}
			for (int i = 0; i < this.Model.Livestocks.Count; i++)
			{
				string key = this.Model.Livestocks[i];
				if (!Farm.Instance.Terrain.Facilities.ContainsKey(key))
				{
					continue;
				}
				Livestock livestock = Farm.Instance.Terrain.Facilities[key] as Livestock;
				if (null == livestock)
				{
					continue;
				}
				livestock.ResumeWalk();
			}
		}

		/// <summary>
		/// Only fruit trees and bushes registered on the terrain under this ObjectId have a help
		/// object to reposition after a rotation.
		/// </summary>
		protected void CheckFruitTreeHelpMelvator()
		{
			if (this.Data.Type != FacilityType.FruitBush && this.Data.Type != FacilityType.FruitTree)
			{
				return;
			}
			if (!Farm.Instance.Terrain.Facilities.ContainsKey(this.ObjectId))
			{
				return;
			}
			FruitTree fruitTree = Farm.Instance.Terrain.Facilities[this.ObjectId] as FruitTree;
			if (fruitTree == null)
			{
				return;
			}
			fruitTree.RepositionHelpObject();
		}

		/// <summary>
		/// Chooses the tap sound: construction in progress first, then any Deco, then a per-DataId
		/// table; an unlisted DataId plays nothing, and missing model or data only logs an error.
		/// </summary>
		protected void PlaySoundByClick()
		{
			string text = null;
			if (this.Model == null || this.Data == null)
			{
				Debug.LogErrorFormat("Facility Model or Data Info is null {0} {1} {2}", new object[]
				{
					base.gameObject.name,
					this.Model,
					this.Data
				});
				return;
			}
			if (this.Model.GetBuildState() == FacilityState.InProgress)
			{
				text = "se107_tap_construction_object.ogg";
			}
			else if (this.Data.Type == FacilityType.Deco)
			{
				text = "se127_tap_deco.ogg";
			}
			if (text == null)
			{
				switch (this.DataId)
				{
				case "3000":
					text = "tap_field.ogg";
					break;
				case "1001":
					text = "se077_tap_myhouse.ogg";
					break;
				case "4000":
					text = "se096_tap_qlmetfactory.ogg";
					break;
				case "4010":
					text = "se097_tap_baitfactory.ogg";
					break;
				case "4021":
					text = "se099_tap_oven.ogg";
					break;
				case "4030":
					text = "tap_cookieoven.ogg";
					break;
				case "4031":
					text = "se104_tap_fryingpan.ogg";
					break;
				case "4020":
					text = "se098_tap_cookingball.ogg";
					break;
				case "4022":
					text = "se100_tap_juicer.ogg";
					break;
				case "4023":
					text = "tap_cookingpot.ogg";
					break;
				case "4024":
					text = "se102_tap_sherbetmaker.ogg";
					break;
				case "4032":
					text = "se105_tap_jellymaker.ogg";
					break;
				case "4033":
					text = "tap_cakefactory.ogg";
					break;
				case "4501":
					text = "tap_dairyfactory.ogg";
					break;
				case "4502":
					text = "tap_sugarfactory.ogg";
					break;
				case "4503":
					text = "tap_grill.ogg";
					break;
				case "4504":
					text = "tap_fiberfactory.ogg";
					break;
				case "4505":
					text = "tap_sewingmachine.ogg";
					break;
				case "4506":
					text = "tap_cafe.ogg";
					break;
				case "4507":
					text = "tap_fryer.ogg";
					break;
				case "4508":
					text = "tap_fishfeedfactory.ogg";
					break;
				case "4509":
					text = "tap_hotdogfactory.ogg";
					break;
				case "4510":
					text = "tap_jewelprocessing.ogg";
					break;
				case "4511":
					text = "tap_qltonhome.ogg";
					break;
				case "4601":
				case "4602":
					text = "tap_bookfactory.ogg";
					break;
				case "4603":
				case "4604":
					text = "tap_candlefactory.ogg";
					break;
				case "6102":
					// Range(0, 100) yields 0 to 99, so the second variant plays for 80 to 99, a
					// 20% chance.
					text = ((UnityEngine.Random.Range(0, 100) >= 80) ? "se111_tap_cow2.ogg" : "se110_tap_cow1.ogg");
					break;
				case "6101":
					text = ((UnityEngine.Random.Range(0, 100) >= 80) ? "se109_tap_chickien2.ogg" : "se108_tap_chickien1.ogg");
					break;
				case "6103":
					text = ((UnityEngine.Random.Range(0, 100) >= 80) ? "se113_tap_bee2.ogg" : "se112_tap_bee1.ogg");
					break;
				case "6104":
					text = "tap_pig.ogg";
					break;
				case "6051":
					text = "tap_nursery.ogg";
					break;
				case "17000":
					text = "se095_tap_gacha.ogg";
					break;
				case "19001":
					text = "se119_tap_shrub.ogg";
					break;
				case "19002":
					text = "se118_tap_wood.ogg";
					break;
				case "19003":
					text = "tap_marsh.ogg";
					break;
				case "19004":
					text = "tap_stone.ogg";
					break;
				case "19005":
					text = "tap_rock.ogg";
					break;
				}
			}
			if (text != null)
			{
				SoundManager.Instance.PlaySound(text, SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
			}
		}

		/// <summary>
		/// Creates the house indicator at most once per object and positions it 1 unit above the
		/// target; while visiting it destroys any existing indicator instead.
		/// </summary>
		public void ShowAchievementIndicator()
		{
			if (User.Instance.IsVisiting)
			{
				if (null != this.Indicator)
				{
					UnityEngine.Object.Destroy(this.Indicator.gameObject);
					this.Indicator = null;
				}
				return;
			}
			if (null != this.Indicator)
			{
				return;
			}
			GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/MyHouseIndicator.prefab");
			if (null == prefab)
			{
				return;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			this.Indicator = gameObject.GetComponent<Melvator.UI.Screen.FacilityIndicator>();
			this.Indicator.Target = base.gameObject;
			this.Indicator.PositionOffset.y = 1f;
		}

		/// <summary>
		/// Storage-expansion indicator for two fixed data ids, created only when expansion is
		/// possible and none exists yet; Init calls this on every initialisation, so the existing
		/// check prevents duplicates.
		/// </summary>
		public void CreateExpandStorageIndicator()
		{
			if (this.DataId != Define.MelvatorHouseId && this.DataId != Define.StorageId)
			{
				return;
			}
			if (User.Instance.IsVisiting)
			{
				if (this.Indicator != null)
				{
					UnityEngine.Object.Destroy(this.Indicator.gameObject);
					this.Indicator = null;
				}
				return;
			}
			if (this.Indicator != null)
			{
				return;
			}
			if (!CommonHelper.CheckExpandableStorage(this.DataId))
			{
				return;
			}
			GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/ExpandStorageIndicator.prefab");
			if (prefab == null)
			{
				return;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			ExpandStorageIndicator component = gameObject.GetComponent<ExpandStorageIndicator>();
			if (component == null)
			{
				UnityEngine.Object.Destroy(gameObject);
				return;
			}
			component.Target = base.gameObject;
			component.PositionOffset.y = 2f;
			this.Indicator = component;
		}

		/// <summary>
		/// Extends the edit selection to a straight run of identical neighbours. The first call
		/// lands this object and picks the longer of its row and column runs, the row on a tie;
		/// later calls land everything, reselect this object and switch to the other axis. The
		/// marking display, except ids and hit priorities are then refreshed.
		/// </summary>
		public void SelectLine()
		{
			List<FacilityEditInfo> facilitySelected = StaticObjects.Instance.FacilitySelected;
			if (facilitySelected.Count <= 0)
			{
				return;
			}
			EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;
			MarkingObjMgr markingObjMgr = editModeMgr.MarkingObjMgr;
			if (markingObjMgr == null)
			{
				return;
			}
			List<Facility> list = new List<Facility>();
			if (this.selectType == Facility.SelectType.None)
			{
				List<FacilityEditInfo> rowLine = this.SelectLine("row");
				List<FacilityEditInfo> colLine = this.SelectLine("col");
				this.Land();
				if (rowLine.Count >= colLine.Count)
				{
					for (int i = 0; i < rowLine.Count; i++)
					{
						StaticObjects.Instance.FacilitySelected.Add(rowLine[i]);
						rowLine[i].Facility.IsFloating = true;
						rowLine[i].Facility.IsMoving = true;
						list.Add(rowLine[i].Facility);
					}
					this.selectType = Facility.SelectType.Row;
				}
				else
				{
					for (int j = 0; j < colLine.Count; j++)
					{
						StaticObjects.Instance.FacilitySelected.Add(colLine[j]);
						colLine[j].Facility.IsFloating = true;
						colLine[j].Facility.IsMoving = true;
						list.Add(colLine[j].Facility);
					}
					this.selectType = Facility.SelectType.Col;
				}
			}
			else
			{
				editModeMgr.TryLandAllEdit(true);
				StaticObjects.Instance.FacilitySelected.Add(new FacilityEditInfo
				{
					Facility = this,
					OriginalCol = this.Col,
					OriginalRow = this.Row,
					IsRotate = this.IsRotate
				});
				list.Add(this);
				if (this.selectType == Facility.SelectType.Row)
				{
					List<FacilityEditInfo> colLine = this.SelectLine("col");
					for (int k = 0; k < colLine.Count; k++)
					{
						StaticObjects.Instance.FacilitySelected.Add(colLine[k]);
						colLine[k].Facility.IsFloating = true;
						colLine[k].Facility.IsMoving = true;
						list.Add(colLine[k].Facility);
					}
					this.selectType = Facility.SelectType.Col;
				}
				else
				{
					List<FacilityEditInfo> rowLine = this.SelectLine("row");
					for (int l = 0; l < rowLine.Count; l++)
					{
						StaticObjects.Instance.FacilitySelected.Add(rowLine[l]);
						rowLine[l].Facility.IsFloating = true;
						rowLine[l].Facility.IsMoving = true;
						list.Add(rowLine[l].Facility);
					}
					this.selectType = Facility.SelectType.Row;
				}
			}
			editModeMgr.MarkingObjMgr.AllShowMarkingHideFacility();
			for (int m = 0; m < list.Count; m++)
			{
				editModeMgr.MarkingObjMgr.HideMarkingShowFacility(list[m]);
			}
			editModeMgr.MarkingObjMgr.HideMarkingShowFacility(this);
			editModeMgr.UpdateSelectedMarksEdit();
			editModeMgr.UpdateExceptObjectId();
			editModeMgr.UpdateHitPriority();
		}

		/// <summary>
		/// Collects the unbroken run of same-Data objects on one line through the first selected
		/// object's floating cell. The offset is the column or row difference along the line.
		/// Example: reference col 5 with matches at cols 3, 4, 6 and 8 gives offsets -2, -1, 1 and
		/// 3, so cols 4, 3 and 6 are taken and 8 is skipped because of the gap.
		/// </summary>
		private List<FacilityEditInfo> SelectLine(string type)
		{
			List<FacilityEditInfo> list = new List<FacilityEditInfo>();
			List<FacilityEditInfo> facilitySelected = StaticObjects.Instance.FacilitySelected;
			if (facilitySelected.Count <= 0)
			{
				return list;
			}
			FacilityEditInfo info = facilitySelected[0];
			List<FacilityEditInfo> before = new List<FacilityEditInfo>();
			List<FacilityEditInfo> after = new List<FacilityEditInfo>();
			foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
			{
				if (!(pair.Key == this.ObjectId))
				{
					FacilityData data = pair.Value.Data;
					if (data != null)
					{
						if (data.Id == this.Data.Id)
						{
							if ((type == "row" && pair.Value.Row == info.Facility.floatingRow) || (type == "col" && pair.Value.Col == info.Facility.floatingCol))
							{
								FacilityEditInfo item = new FacilityEditInfo
								{
									Facility = pair.Value,
									OriginalCol = pair.Value.Col,
									OriginalRow = pair.Value.Row,
									IsRotate = pair.Value.IsRotate
								};
								int offset = pair.Value.Row - info.Facility.floatingRow + (pair.Value.Col - info.Facility.floatingCol);
								if (offset < 0)
								{
									before.Add(item);
								}
								else if (offset > 0)
								{
									after.Add(item);
								}
							}
						}
					}
				}
			}
			this.SortList(ref before, info);
			this.SortList(ref after, info);
			int prevOffset = 0;
			// Walks outward from the reference: the negative list runs from its end and the
			// positive list from its start, stopping at the first step that is not exactly 1; an
			// offset of 0 is never collected.
			for (int i = before.Count - 1; i >= 0; i--)
			{
				int offset = before[i].OriginalRow - info.Facility.floatingRow + (before[i].OriginalCol - info.Facility.floatingCol);
				if (Mathf.Abs(prevOffset - offset) != 1)
				{
					break;
				}
				prevOffset = offset;
				list.Add(before[i]);
			}
			prevOffset = 0;
			for (int j = 0; j < after.Count; j++)
			{
				int offset = after[j].OriginalRow - info.Facility.floatingRow + (after[j].OriginalCol - info.Facility.floatingCol);
				if (Mathf.Abs(prevOffset - offset) != 1)
				{
					break;
				}
				prevOffset = offset;
				list.Add(after[j]);
			}
			return list;
		}

		/// <summary>
		/// Sorts ascending by offset along the line, using the same formula as SelectLine.
		/// </summary>
		private void SortList(ref List<FacilityEditInfo> list, FacilityEditInfo origin)
		{
			list.Sort(delegate(FacilityEditInfo x, FacilityEditInfo y)
			{
				int offsetX = x.OriginalRow - origin.Facility.floatingRow + (x.OriginalCol - origin.Facility.floatingCol);
				int offsetY = y.OriginalRow - origin.Facility.floatingRow + (y.OriginalCol - origin.Facility.floatingCol);
				if (offsetX < offsetY)
				{
					return -1;
				}
				if (offsetX > offsetY)
				{
					return 1;
				}
				return 0;
			});
		}

		/// <summary>
		/// True when another object with the same data id sits exactly one cell from this floating
		/// cell. With no line type, adjacency is a Manhattan distance of 1; with Row it must share
		/// the column and with Col the row. Only fence and road decos and fields qualify, and all
		/// selected objects must be landable.
		/// </summary>
		public bool IsLining()
		{
			if (this.Data.Type == FacilityType.Deco)
			{
				if (this.Data.DecoType != DecoType.Fence && this.Data.DecoType != DecoType.Road)
				{
					return false;
				}
			}
			else if (this.Data.Type != FacilityType.Field)
			{
				return false;
			}
			if (!Farm.Instance.EditModeMgr.IsAllLandable())
			{
				return false;
			}
			foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
			{
				if (!(pair.Key == this.ObjectId))
				{
					FacilityData data = pair.Value.Data;
					if (data != null)
					{
						if (data.Id == this.Data.Id)
						{
							// With more than one object selected, objects already in the selection
							// are not counted as neighbours.
							if (StaticObjects.Instance.FacilitySelected.Count <= 1 || !this.IsSelected(pair.Value.ObjectId))
							{
								int distance = 0;
								if (this.selectType == Facility.SelectType.Row && pair.Value.Col == this.floatingCol)
								{
									distance = Mathf.Abs(pair.Value.Row - this.floatingRow);
								}
								if (this.selectType == Facility.SelectType.Col && pair.Value.Row == this.floatingRow)
								{
									distance = Mathf.Abs(pair.Value.Col - this.floatingCol);
								}
								if (this.selectType == Facility.SelectType.None)
								{
									distance = Mathf.Abs(pair.Value.Col - this.floatingCol) + Mathf.Abs(pair.Value.Row - this.floatingRow);
								}
								if (distance == 1)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		private bool IsSelected(string objectId)
		{
			List<FacilityEditInfo> facilitySelected = StaticObjects.Instance.FacilitySelected;
			for (int i = 0; i < facilitySelected.Count; i++)
			{
				if (facilitySelected[i].Facility.ObjectId == objectId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// In floor edit mode, pressing a non-floor object ends any floating floor and resets the
		/// line type; floor-type objects start a group drag.
		/// </summary>
		public void OnDraggingFloorEditStart()
		{
			if (!EditModeBase.IsFloorType(this.Data))
			{
				Farm.Instance.EditModeMgr.FloorMode.LandFloating();
				Farm.Instance.EditModeMgr.FloorMode.EndFloating();
				this.selectType = Facility.SelectType.None;
			}
			else
			{
				this.OnDraggingEditStart();
			}
		}

		/// <summary>
		/// Group dragging only starts when this object is part of the current edit selection.
		/// </summary>
		public void OnDraggingEditStart()
		{
			if (!this.IsSelected(this.ObjectId))
			{
				return;
			}
			base.StartCoroutine(this.OnDraggingEditCoroutineStr);
		}

		/// <summary>
		/// Ends the group drag on button release even while OnDraggingEditCoroutine is waiting in
		/// an edge-scroll yield.
		/// </summary>
		private IEnumerator CheckDraggingEditState()
		{
			while (!Input.GetMouseButtonUp(0))
			{
				yield return null;
			}
			this.isDraggingEdit = false;
			yield break;
		}

		/// <summary>
		/// Moves every selected object with the pointer, each keeping its own grab offset measured
		/// at start. Landability is combined across the group and one colour is applied to all of
		/// them. After release the offsets are folded into each floating cell; a second touch lands
		/// through the edit panel, otherwise the panel opens on the first selected object.
		/// </summary>
		private IEnumerator OnDraggingEditCoroutine()
		{
			this.isDraggingEdit = true;
			base.StartCoroutine(this.CheckDraggingEditStateStr);
			MainCamera.Instance.Hold();
			List<FacilityEditInfo> selected = StaticObjects.Instance.FacilitySelected;
			List<int> prevFloatingCol = new List<int>();
			List<int> prevFloatingRow = new List<int>();
			List<int> deltaFloatingCol = new List<int>();
			List<int> deltaFloatingRow = new List<int>();
			List<Fence> fences = new List<Fence>();
			for (int i = 0; i < selected.Count; i++)
			{
				Facility facility = selected[i].Facility;
				facility.IsDragging = true;
				facility.DraggingLivestocks();
				int originalCol = facility.floatingCol;
				int originalRow = facility.floatingRow;
				Coordinate.GetIndexByScreenPoint(Input.mousePosition, out facility.floatingCol, out facility.floatingRow);
				prevFloatingCol.Add(facility.floatingCol);
				prevFloatingRow.Add(facility.floatingRow);
				deltaFloatingCol.Add(originalCol - facility.floatingCol);
				deltaFloatingRow.Add(originalRow - facility.floatingRow);
				fences.Add(facility.GetComponent<Fence>());
			}
			bool isMultiTouched = false;
			while (this.isDraggingEdit)
			{
				if (Input.GetMouseButtonUp(0))
				{
					break;
				}
				if (Input.touchCount >= 2)
				{
					isMultiTouched = true;
					break;
				}
				Vector3 xzintersect = Coordinate.GetXZIntersectByScreenPoint(Input.mousePosition);
				for (int j = 0; j < selected.Count; j++)
				{
					Facility facility = selected[j].Facility;
					Coordinate.GetIndexByXZIntersect(xzintersect, out facility.floatingCol, out facility.floatingRow);
					prevFloatingCol[j] = facility.floatingCol;
					prevFloatingRow[j] = facility.floatingRow;
					facility.transform.position = Coordinate.CalcStructPosition(facility.floatingCol + deltaFloatingCol[j], facility.floatingRow + deltaFloatingRow[j], facility.ColSize, facility.RowSize);
				}
				Vector3 viewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				float delta = 0.001f;
				float move = 0.12f;
				if (viewport.x <= 0.15f)
				{
					MainCamera.Instance.MoveBy(new Vector3(-move, 0f, move), delta);
					yield return new WaitForSeconds(delta);
				}
				else if (viewport.x >= 0.85f)
				{
					MainCamera.Instance.MoveBy(new Vector3(move, 0f, -move), delta);
					yield return new WaitForSeconds(delta);
				}
				else if (viewport.y <= 0.15f)
				{
					MainCamera.Instance.MoveBy(new Vector3(-move, 0f, -move), delta);
					yield return new WaitForSeconds(delta);
				}
				else if (viewport.y >= 0.85f)
				{
					MainCamera.Instance.MoveBy(new Vector3(move, 0f, move), delta);
					yield return new WaitForSeconds(delta);
				}
				bool flag = true;
				for (int k = 0; k < selected.Count; k++)
				{
					if (fences[k] != null)
					{
						fences[k].UpdateLink(true);
					}
					Facility facility = selected[k].Facility;
					Farm.Instance.EditModeMgr.UpdateSelectedMarks(facility, deltaFloatingCol[k], deltaFloatingRow[k]);
					flag &= User.Instance.IsLandable(facility.floatingCol + deltaFloatingCol[k], facility.floatingRow + deltaFloatingRow[k], facility.ColSize, facility.RowSize, facility.ObjectId, StaticObjects.Instance.FacilitySelectedObjectId, selected[k].Facility.Data);
				}
				Color newColor = (!flag) ? ColorObject.NotLandableColor : Color.white;
				for (int l = 0; l < selected.Count; l++)
				{
					selected[l].Facility.ChangeColor(newColor);
				}
				yield return null;
			}
			this.isDraggingEdit = false;
			for (int m = 0; m < selected.Count; m++)
			{
				Facility facility = selected[m].Facility;
				facility.floatingCol += deltaFloatingCol[m];
				facility.floatingRow += deltaFloatingRow[m];
				facility.IsDragging = false;
				if (fences[m] != null)
				{
					fences[m].UpdateLink(true);
				}
			}
			MainCamera.Instance.Release();
			if (isMultiTouched)
			{
				FloatingUI.Instance.EditMode.OnLand();
			}
			else if (selected.Count > 0)
			{
				Facility facility = selected[0].Facility;
				FloatingUI.Instance.EditMode.Show(facility.gameObject);
			}
			yield break;
		}

		/// <summary>
		/// Decos and FacilityType.Melvator objects can always be stored; factories only on the
		/// second track, when their build state is Idle and they are not producing.
		/// </summary>
		public bool CanStore()
		{
			return this.Data.Type == FacilityType.Deco || this.Data.Type == FacilityType.Melvator || (this.Data.Type == FacilityType.Factory && this.Data.Track == FactoryTrackType.Second && this.Model.GetBuildState() == FacilityState.Idle && this.Model.GetFactoryState(User.Instance) != FacilityState.InProgress);
		}

		public bool CanStoreAll()
		{
			return this.Data.Type == FacilityType.Deco;
		}

		/// <summary>
		/// Turns the selected group a quarter turn about the first selected object's floating cell
		/// without rotating the objects themselves. Example around (5,5): (7,5) goes to (5,7), then
		/// (3,5), then (5,3) and back to (7,5). Each object is shifted by its column offset when
		/// that is non-zero, otherwise by its row offset. Positions, fence links and tints are then
		/// refreshed and Row and Col swap.
		/// </summary>
		public void RotatePositionAll()
		{
			List<FacilityEditInfo> facilitySelected = StaticObjects.Instance.FacilitySelected;
			if (facilitySelected.Count <= 1)
			{
				return;
			}
			int floatingCol = facilitySelected[0].Facility.floatingCol;
			int floatingRow = facilitySelected[0].Facility.floatingRow;
			for (int i = 1; i < facilitySelected.Count; i++)
			{
				Facility facility = facilitySelected[i].Facility;
				int colOffset = facility.floatingCol - floatingCol;
				int rowOffset = facility.floatingRow - floatingRow;
				if (colOffset > 0)
				{
					facility.floatingCol -= colOffset;
					facility.floatingRow += colOffset;
				}
				else if (rowOffset > 0)
				{
					facility.floatingCol -= rowOffset;
					facility.floatingRow -= rowOffset;
				}
				else if (colOffset < 0)
				{
					facility.floatingCol -= colOffset;
					facility.floatingRow += colOffset;
				}
				else if (rowOffset < 0)
				{
					facility.floatingCol -= rowOffset;
					facility.floatingRow -= rowOffset;
				}
			}
			for (int j = 0; j < facilitySelected.Count; j++)
			{
				Facility facility = facilitySelected[j].Facility;
				facility.transform.position = Coordinate.CalcStructPosition(facility.floatingCol, facility.floatingRow, facility.ColSize, facility.RowSize);
			}
			bool isLandable = Farm.Instance.EditModeMgr.IsAllLandable();
			for (int k = 0; k < facilitySelected.Count; k++)
			{
				Facility facility = facilitySelected[k].Facility;
				Fence component = facility.GetComponent<Fence>();
				if (component != null)
				{
					component.UpdateLink(true);
				}
				Farm.Instance.EditModeMgr.UpdateSelectedMarks(facility, 0, 0);
				facility.ChangeColor((!isLandable) ? ColorObject.NotLandableColor : Color.white);
			}
			if (this.selectType == Facility.SelectType.Row)
			{
				this.selectType = Facility.SelectType.Col;
			}
			else if (this.selectType == Facility.SelectType.Col)
			{
				this.selectType = Facility.SelectType.Row;
			}
		}

		/// <summary>
		/// Plays the time-reduction effect at the "EffectPosition" child, or 1.5 units above the
		/// object when that child is absent, and destroys it after 4 seconds.
		/// </summary>
		public void ShowFacilityTimeReduceEffect()
		{
			GameObject original = Assets.Load<GameObject>("Effect/ArchitectureEffect.prefab");
			if (original == null)
			{
				return;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
			if (gameObject == null)
			{
				return;
			}
			Transform transform = base.transform.Find("EffectPosition");
			if (transform != null)
			{
				gameObject.transform.parent = transform;
				gameObject.transform.localPosition = Vector3.zero;
			}
			else
			{
				gameObject.transform.parent = base.transform;
				gameObject.transform.localPosition = new Vector3(0f, 1.5f, 0f);
			}
			TweenScale component = gameObject.GetComponent<TweenScale>();
			if (component != null)
			{
				component.PlayForward();
			}
			UnityEngine.Object.Destroy(gameObject, 4f);
		}

		private static readonly float intervalTimeForPopup = 0.2f;

		/// <summary>
		/// None until a line selection has been made; Row and Col name the axis of the current run.
		/// </summary>
		public enum SelectType
		{
			None,
			Row,
			Col
		}
	}
}
