/*
 * Runs one farm field tile. It shows the crop's growth stage by swapping meshes and materials
 * through FieldBatchedMgr, reacts to clicks and to items dragged from the floating menu by
 * planting or harvesting, and sends produce, gather and instant-complete actions to the server
 * through ActionHelper. The growth stage comes from Model.ProducingAt and the item's
 * ProductionTime. It is worked out once by GetCropLevel when visiting, and every frame by the
 * Producing coroutine otherwise. Every stage change goes through the CropLevel setter, which also
 * sets State, and State decides which menu OnClick opens. Locks and counters on StaticObjects are
 * shared by all fields, so a drag across many fields spends and earns against one running count.
 */
using Holoville.HOTween;
using Melvator.Action;
using Melvator.Analytics;
using Melvator.Data;
using Melvator.Effect;
using Melvator.GameAction.Field;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using Melvator.Log;
using UnityEngine;

namespace Melvator.Farm
{
    public class Field : Facility
    {
        /// <summary>
        /// Clears both shared flags before the class is first used; nothing else in this class
        /// writes them.
        /// </summary>
        static Field()
        {
            IsDoingProduce = false;
            IsDoingGather = false;
        }

		/// <summary>
		/// Material id passed to FieldBatchedMgr for bare soil, used when no crop is planted or
		/// when ChangeColor has no crop id to work with.
		/// </summary>
		private readonly string BaseTextureId = "20100010";

        public static bool IsDoingProduce { get; set; }
        public static bool IsDoingGather { get; set; }

        /// <summary>
        /// Starts at Invalid, as SetInfo also resets it, so the first real step assigned (even
        /// Empty) differs and is not swallowed by the setter's equality check.
        /// </summary>
        private GrowStep cropLevel = GrowStep.Invalid;

        public MeshFilter cropmeshfilter;
        private MeshRenderer CropRenderer;
        private MeshRenderer FieldRenderer;
        /// <summary>
        /// Child object named "field" that holds the soil mesh; found in Start, and while it is
        /// null the IsRotate setter ignores every assignment.
        /// </summary>
        GameObject field;
		/// <summary>
		/// Animated by HOTween, which finds it by the name "tweenColor" in ChangeTweenColor, so the
		/// field's name and accessibility must stay as they are.
		/// </summary>
		public Color tweenColor = Color.white;

        public float GatherStartTime;
        public FacilityState State;

        /// <summary>
        /// Name under which the Producing coroutine is started with the string overload of
        /// StartCoroutine.
        /// </summary>
        private const string CoroutineProducing = "Producing";

        private string cropId;
        /// <summary>
        /// Getter reads the saved model flag; setter stores it, turns only the "field" child to 90
        /// or 0 degrees around y, copies the root's scale onto it and refreshes the edit-mode
        /// selection marks.
        /// </summary>
        public override bool IsRotate
        {
            get { return Model.Rotate; }
            set
            {
                if (null == field)
                {
                    return;
                }

                Model.Rotate = value;

                // Starts from the root's angles so x and z follow the facility and only y is
                // overridden.
                Vector3 rotation = transform.eulerAngles;
                Vector3 localScale = transform.localScale;

                if (value)
                {
                    rotation.y = 90f;
                }
                else
                {
                    rotation.y = 0f;
                }

                if (null != field)
                {
                    field.transform.eulerAngles = rotation;
                    field.transform.localScale = localScale;
                }

                Farm.Instance.EditModeMgr.UpdateSelectedMarks(this, 0, 0);
            }
        }

        public string CropId { get { return cropId; } }

        private Effect.Effect completeEffect;

        /// <summary>
        /// Counts this field's produce or gather calls still waiting on the server; OnMenuDragOver
        /// ignores drops while it is above zero, and ShowProgress does not wire the
        /// instant-complete button then.
        /// </summary>
        protected int dragSemaphore = 0;

        /// <summary>
        /// Cached item definition, reused while its Id matches the item in question and reloaded
        /// from ConstData otherwise.
        /// </summary>
        private Data.ItemData itemData;

		/// <summary>
		/// Set when ChangeColor had to tint with the bare soil material, so ChangeNormalColor knows
		/// to put the base materials back.
		/// </summary>
		private bool IsBaseTextureUidChange;

        /// <summary>
        /// Creates the one selection marker shared by all fields; every field calls this from Start
        /// but only the first call instantiates, and the marker is parked 10 units below ground
        /// until selected.
        /// </summary>
        public static void InitSelect()
        {
            if (null != StaticObjects.Instance.SelectedObj)
            {
                return;
            }

			GameObject selected = Assets.Load<GameObject>("facility/Field/field_selected.prefab");
            if (null == selected)
            {
                return;
            }

            StaticObjects.Instance.SelectedObj = Instantiate(selected) as GameObject;
            StaticObjects.Instance.SelectedObj.transform.position = new Vector3(0, -10, 0);
        }

        /// <summary>
        /// Moves the shared marker onto the given field. Deselect runs first so the previous field
        /// drops back to ground height before this one is lifted to y 0.05.
        /// </summary>
        public static void Select(GameObject field)
        {
            if (null == StaticObjects.Instance.SelectedObj)
            {
                return;
            }

            Deselect();

			Vector3 pos = field.transform.position;
			pos.y = 0.05f;
			field.transform.position = pos;

            StaticObjects.Instance.SelectedObj.transform.parent = field.transform;
			StaticObjects.Instance.SelectedObj.transform.localPosition = new Vector3(0.01f, -0.02f, 0.01f);
            // Copies the rotation of the "field" child so the marker lines up with a rotated
            // field.
            StaticObjects.Instance.SelectedObj.transform.localRotation = field.transform.Find("field").localRotation;
        }

        /// <summary>
        /// Puts the marker's current parent back to y 0 and hides the marker; does nothing when the
        /// marker is missing or not attached to a field.
        /// </summary>
        public static void Deselect()
        {
            if (null == StaticObjects.Instance.SelectedObj || null == StaticObjects.Instance.SelectedObj.transform.parent)
            {
                return;
            }

            Vector3 pos = StaticObjects.Instance.SelectedObj.transform.parent.position;
            pos.y = 0;
            StaticObjects.Instance.SelectedObj.transform.parent.position = pos;

            // Moves the marker 10 units down out of sight before detaching; detaching keeps that
            // world position, so it stays hidden until the next Select.
            StaticObjects.Instance.SelectedObj.transform.Translate(0, -10, 0);
            StaticObjects.Instance.SelectedObj.transform.parent = null;
        }

        /// <summary>
        /// Single place that maps a growth step to visuals and State. Empty hides the crop,
        /// restores bare soil, clears cropId and sets Idle; any later step swaps the crop mesh and
        /// material and sets Complete for Finish, else InProgress. Assignments are ignored until
        /// both renderers are found or when the value is unchanged.
        /// </summary>
        public GrowStep CropLevel
        {
            get
            {
                return cropLevel;
            }

            set
            {
                if (CropRenderer == null || FieldRenderer == null)
                {
                    return;
                }

                if (cropLevel == value)
                {
                    return;
                }

                cropLevel = value;

                // level character
                CropRenderer.gameObject.SetActive(cropLevel > GrowStep.Empty);

                // Runs on every change, including to Empty, so the collider shrinks and the ripe
                // effect is removed whenever the field leaves Finish.
                StartCoroutine("SetParticle");

                if (cropLevel == GrowStep.Empty)
                {
					// reset
                    if (field)
                    {
                        field.SetActive(true);
						if (!FieldBatchedMgr.Instance.ChangeMaterial(BaseTextureId, FieldRenderer, UseType.FieldNormal))
                        {
                            return;
                        }
                    }

                    cropId = null;

                    State = FacilityState.Idle;

                    return;
                }

                // stop spinning
                bool rotate = IsRotate;
                // Rotation is switched off while the mesh and materials are swapped, then set back
                // to its earlier value at the end.
                IsRotate = false;

                // The soil material changes only on Seed or when the crop id is unknown. For
                // example, Seed to Growing swaps just the crop mesh. The id is taken from the
                // first producing item when there is one.
                if (cropLevel == GrowStep.Seed || string.IsNullOrEmpty(cropId))
                {
                    // if common crop then seed.
                    if (Model.Producing.Count > 0)
                    {
                        cropId = Model.Producing[0];
                    }

                    field.SetActive(true);
                    if (!FieldBatchedMgr.Instance.ChangeMaterial(cropId, FieldRenderer, UseType.FieldNormal))
                    {
                        return;
                    }
                }

                // character
                if (!FieldBatchedMgr.Instance.ChangeMesh(cropmeshfilter, cropLevel))
                {
                    return;
                }

                if (!FieldBatchedMgr.Instance.ChangeMaterial(cropId, CropRenderer, UseType.CropNormal))
                {
                    return;
                }

                // Complete makes OnClick open the gather menu; Seed and Growing leave it on the
                // progress display.
                State = cropLevel == GrowStep.Finish ? FacilityState.Complete : FacilityState.InProgress;

                // start rotating if was rotating
                IsRotate = rotate;
            }
        }


        /// <summary>
        /// On Finish, raises the collider to 0.8 high, waits a random 0 to 1 second so fields
        /// ripening together do not start in step, creates the ripe effect once, parents it and
        /// gives it a random 20 to 27 frames per second. Any other step flattens the collider to
        /// 0.2 and destroys the effect.
        /// </summary>
        public IEnumerator SetParticle()
        {
            BoxCollider box = GetComponent<BoxCollider>();

            if (cropLevel == GrowStep.Finish)
            {
				float delayStart = 0f;
				delayStart = Random.Range(0f, 1f);

                box.size = new Vector3(1f, 0.8f, 1f);

				yield return new WaitForSeconds(delayStart);
                if (completeEffect == null)
                {
                    completeEffect = Effect.Effect.CreateWithPreload("Effect/CropParticle", transform.position);
                }

                if (completeEffect != null)
                {
                    completeEffect.transform.parent = transform;
                    completeEffect.transform.localPosition = new Vector3(-0.83f, 1.22f, -0.8f);

                    TextureLoop loop = completeEffect.GetComponent<TextureLoop>();
                    if ( null != loop )
                    {
                        loop.framesPerSecond = UnityEngine.Random.Range(20.0f, 27.0f);
                    }
                }
            }
            else
            {
                box.size = new Vector3(1f, 0.2f, 1f);
                if (null != completeEffect)
                {
                    DestroyImmediate(completeEffect.gameObject);
                    completeEffect = null;
                }
            }
        }

		/// <summary>
		/// Switches the crop to its change-color material and tweens tweenColor toward the given
		/// color. With rollback, for example with a duration of 0.6, the color goes there over 0.3
		/// seconds and back to white over the next 0.3 seconds. Each frame the current color is
		/// copied into the material until the duration is used up, then the normal crop material is
		/// restored.
		/// </summary>
		public IEnumerator ChangeTweenColor(Color color, float duration, bool rollback)
        {
			if (!FieldBatchedMgr.Instance.ChangeMaterial(cropId, CropRenderer, UseType.CropChangeColor))
            {
                yield break;
            }

            if (rollback)
            {
				float subDuration = duration * 0.5f;
				HOTween.To(this, subDuration, "tweenColor", color,
                           false, EaseType.Linear, 0.0f);
				HOTween.To(this, subDuration, "tweenColor", Color.white,
				           false, EaseType.Linear, subDuration);
            }
            else
            {
				HOTween.To(this, duration, "tweenColor", color,
                           false, EaseType.Linear, 0.0f);
            }
            
			float dt = 0f;
			while (dt < duration)
			{
				if (null == CropRenderer.sharedMaterial)
				{
					Log.Logger.Instance.LogError("Field", "CropRenderer.sharedMaterial == null");
					break;
				}

				// A material named after UseType.CropNormal means the normal material is already
				// back, so the loop stops copying colors.
				if (CropRenderer.sharedMaterial.name == UseType.CropNormal.ToString())
				{
					break;
				}

				dt += UnityEngine.Time.deltaTime;
				Set(tweenColor, CropRenderer);
				yield return null;
			}
            
			if (!FieldBatchedMgr.Instance.ChangeMaterial(cropId, CropRenderer, UseType.CropNormal))
            {
                yield break;
            }
        }

        /// <summary>
        /// Fixed 0.6-second flash toward the color and back to white.
        /// </summary>
        protected override void ChangeTweenColor(Color changecolor)
        {
			StartCoroutine(ChangeTweenColor(changecolor, 0.6f, true));
        }

		/// <summary>
		/// Tints both the soil and the crop by switching them to change-color materials and setting
		/// _Color. With no crop it uses the bare soil id and raises IsBaseTextureUidChange. The
		/// color is written to sharedMaterial, so every renderer using that same material shows it.
		/// </summary>
		public override void ChangeColor(Color newColor)
        {
            if (null == FieldRenderer || null == CropRenderer)
            {
                return;
            }


			string tempCropId;
            if (string.IsNullOrEmpty(cropId))
            {
				IsBaseTextureUidChange = true;
				tempCropId = BaseTextureId;
            }
            else
            {
				tempCropId = cropId;
            }

			if (!FieldBatchedMgr.Instance.ChangeMaterial(tempCropId, CropRenderer, UseType.CropChangeColor))
            {
                return;
            }
            
			if (!FieldBatchedMgr.Instance.ChangeMaterial(tempCropId, FieldRenderer, UseType.FieldChangeColor))
            {
                return;
            }

            CropRenderer.sharedMaterial.SetColor ("_Color", newColor);
            FieldRenderer.sharedMaterial.SetColor ("_Color", newColor);
        }

        /// <summary>
        /// Does nothing for fields.
        /// </summary>
        public override void ChangeToTranslucence()
        {
		}

		/// <summary>
		/// Undoes ChangeColor. The bare soil materials are restored if they were used, then the
		/// crop's normal materials if a crop is planted; both blocks can run in one call, and each
		/// resets _Color to white.
		/// </summary>
		public override void ChangeNormalColor()
        {
			if (null == CropRenderer || null == FieldRenderer)
            {
                return;
            }

            if (IsBaseTextureUidChange)
            {
				if (!FieldBatchedMgr.Instance.ChangeMaterial(BaseTextureId, FieldRenderer, UseType.FieldNormal))
                {
                    return;
                }
				if (!FieldBatchedMgr.Instance.ChangeMaterial(BaseTextureId, CropRenderer, UseType.CropNormal))
                {
                    return;
                }

                CropRenderer.sharedMaterial.SetColor ("_Color", Color.white);
				FieldRenderer.sharedMaterial.SetColor ("_Color", Color.white);

                IsBaseTextureUidChange = false;
            }
			
 			if (!string.IsNullOrEmpty(cropId))
            {
				if (!FieldBatchedMgr.Instance.ChangeMaterial(cropId, FieldRenderer, UseType.FieldNormal))
                {
                    return;
                }
				if (!FieldBatchedMgr.Instance.ChangeMaterial(cropId, CropRenderer, UseType.CropNormal))
                {
                    return;
                }

				CropRenderer.sharedMaterial.SetColor ("_Color", Color.white);
				FieldRenderer.sharedMaterial.SetColor ("_Color", Color.white);
            }
        }

		/// <summary>
		/// Writes the color into the renderer's material unless it is already the normal crop
		/// material, so a late tween frame cannot tint the normal material.
		/// </summary>
		public virtual void Set(Color color, Renderer renderer)
        {
			if (null == renderer)
            {
                return;
            }

			if (renderer.sharedMaterial.name == UseType.CropNormal.ToString())
            {
                return;
            }

			renderer.sharedMaterial.SetColor("_Color", color);
        }

        /// <summary>
        /// The renderers must be found before SetInfo, because the CropLevel setter ignores every
        /// change while either one is null; the crop stays hidden until a step above Empty is set.
        /// </summary>
        void Start()
        {
            Transform crop = transform.Find("Crop");
            if (null != crop)
            {
                CropRenderer = crop.GetComponent<MeshRenderer>();
                if (null != CropRenderer)
                {
                    CropRenderer.gameObject.SetActive(false);
                }

                cropmeshfilter = crop.GetComponent<MeshFilter>();
            }

            Transform fieldtransform = transform.Find("field");
            if (null != fieldtransform)
            {
                field = fieldtransform.gameObject;
                if (null != field)
                {
                    FieldRenderer = field.GetComponent<MeshRenderer>();
                }
            }

            if (Model != null)
            {
                IsRotate = Model.Rotate;
            }

            // Firstly do not check if crop is growing.
            SetInfo();
            
            InitSelect();
        }

        /// <summary>
        /// Resets the field to Disabled and Invalid with no crop, and clears the shared produce and
        /// gather locks and this field's semaphore. Visiting stops coroutines and computes the
        /// stage once; on the player's own farm SetInfoAsync starts the per-frame Producing loop
        /// and the bounce loop.
        /// </summary>
        public void SetInfo()
        {
            State = FacilityState.Disabled;
            cropLevel = GrowStep.Invalid;
            cropId = null;

            StaticObjects.Instance.FieldProduceLock = false;
            StaticObjects.Instance.FieldGatherLock = false;
            dragSemaphore = 0;

            if ( User.Instance.IsVisiting )
            {
                StopAllCoroutines();
                GetCropLevel();
            }
            else
            {
                StartCoroutine(SetInfoAsync());
            }
        }

        /// <summary>
        /// Stops running coroutines first because SetInfo on the player's own farm does not, so an
        /// old Producing loop or bounce loop would otherwise keep running beside the new ones.
        /// </summary>
        public void SetInfoInTutorial()
        {
            // stop background process
            StopAllCoroutines();

            // update info 
            SetInfo();
        }

        /// <summary>
        /// Starts Producing, then every 10 to 20 random seconds gives a ripe field, when it is not
        /// floating, a squash to 0.8 height over 0.2 seconds and a bounce back to 1.0 over 0.6
        /// seconds starting after that 0.2-second delay.
        /// </summary>
        private IEnumerator SetInfoAsync()
        {
			StartCoroutine(CoroutineProducing);

            while(true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(10f, 20f));

                // Bounding event
                if (CropLevel == GrowStep.Finish && IsFloating == false)
                {
                    // Only y is animated, to absolute heights, while x and z keep their current
                    // scale.
                    Vector3 baseScale = transform.localScale;
                
                    HOTween.To(transform.transform, 0.2f, "localScale", new Vector3(baseScale.x, 0.8f, baseScale.z),
                               false, EaseType.EaseOutCirc, 0.0f);

                    HOTween.To(transform.transform, 0.6f, "localScale", new Vector3(baseScale.x, 1.0f, baseScale.z),
                               false, EaseType.EaseOutBounce, 0.2f);
                }
            }
        }

        /// <summary>
        /// The order of checks matters: a pending purchase blocks everything, edit mode only runs
        /// the base click, and a floating field is ignored. After that, tutorial and visiting
        /// checks come before State picks the menu. WaitNetwork shows progress like InProgress, and
        /// any other state does nothing.
        /// </summary>
        void OnClick()
        {
            // do not to anything before buy
            if (waitServerBuy)
            {
                return;
            }

            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                base.OnClick();
                return;
            }

            if (IsFloating)
            {
                return;
            }

            base.OnClick();

            // tutorial
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            if (User.Instance.IsVisiting)
            {
                return;
            }

            // firstly use free input materials
            StaticObjects.Instance.FirstProduce = true;

            switch (State)
            {
                case FacilityState.Idle:
                    ShowProduceMenu();
                    break;
                case FacilityState.WaitNetwork:
                case FacilityState.InProgress:
                    ShowProgress();
                    break;
                case FacilityState.Complete:
                    ShowGatherMenu();
                    break;
            }
        }

        /// <summary>
        /// Handles a menu item dropped on this field, but only when the menu targets this object or
        /// fields in general and the indicator is hidden. A positive semaphore means a server call
        /// for this field is still pending, so the drop is ignored. The coroutine started by
        /// Produce or Gather runs up to its first yield inside this call, so its own increment
        /// happens before the decrement here.
        /// </summary>
        void OnMenuDragOver(string itemId)
        {
            FloatingMenu menu = FloatingUI.Instance.menu;

            if (!menu.IsTarget(ObjectId) && !menu.IsTargetField)
            {
                return;
            }

            if (UIManager.Instance.indicator.gameObject.activeSelf)
            {
                return;
            }

            if (dragSemaphore > 0)
            {
                return;
            }
            dragSemaphore++;

            // need not Check ObjectId
            menu.CheckFieldTarget();

            if (State == FacilityState.Idle)
            {
                Produce(itemId);
                FloatingUI.Instance.tooltip.Hide();
            }
            else if (State == FacilityState.Complete)
            {
                Gather(itemId);
            }

            dragSemaphore--;
        }

        /// <summary>
        /// Lists every item whose FacilityId is this field's DataId, sorted by UnlockLevel from low
        /// to high, shows it in the floating menu and selects the field.
        /// </summary>
        private void ShowProduceMenu()
        {
            JsonStore<ItemData> store = ConstData.Instance.Item;
            List<string> avails = store.FindIndex("FacilityId", DataId);
            avails.Sort(
                (x, y) =>
                {
                    return store[x].UnlockLevel.CompareTo(store[y].UnlockLevel);
                }
            );

            FloatingUI.Instance.menu.Show(this, ObjectId, avails);
            Select(gameObject);
        }


        /// <summary>
        /// Shows the progress bar for the first producing item. Complete shows it full. Otherwise
        /// it starts empty with the full production time, and the Producing loop overwrites both
        /// values each frame while HasFloatingUI is set.
        /// </summary>
        public void ShowProgress()
        {
            if (Model.Producing.Count == 0)
            {
                return;
            }

            ItemData producingData;
            if (!ConstData.Instance.Item.TryGetValue(Model.Producing[0], out producingData))
            {
                return;
            }
            
            HasFloatingUI = true;
            FloatingProgress progress = FloatingUI.Instance.progress;
            progress.Show(gameObject, L.Item(producingData.Id));
            progress.SetInterruptCallback(StopProgress);

            if (State == FacilityState.Complete)
            {
                progress.Value = 1f;
                progress.Time = 0;
            }
            else
            {
                progress.Value = 0f;
                progress.Time = producingData.ProductionTime;
            }
            
            if (State == FacilityState.InProgress && dragSemaphore <= 0)
            {
                progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
            }
        }

        /// <summary>
        /// Interrupt callback for the bar; hides it only if this field still owns it.
        /// </summary>
        private void StopProgress()
        {
            if (!HasFloatingUI)
            {
                return;
            }
            HasFloatingUI = false;
            FloatingUI.Instance.progress.Hide();
        }

        private void OnInstantComplete()
        {
            StartCoroutine( OnInstantCompleteAsync() );
        }

       
        /// <summary>
        /// Works out the cash price from the seconds left and asks for a second press before
        /// spending. Cash and the double-click setting on with no earlier alert show an alert and
        /// stop; the next press passes because the flag is then set. Too little currency opens the
        /// cash shop. On success the field turns Finish and the nearest field still growing shows
        /// its progress.
        /// </summary>
        private IEnumerator OnInstantCompleteAsync()
        {
            if (Model.Producing.Count <= 0)
            {
                FloatingMessage.Create(ResultType.NotExistsData, gameObject);
                yield break;
            }
            
            if (itemData == null || !itemData.Id.Equals(Model.Producing[0]))
            {
                if (!ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData))
                {
                    FloatingMessage.Create(ResultType.NotExistsData, gameObject);
                    yield break;
                }
            }

            long now = Timer.GetTimestamp();
            // Example: ProducingAt 1000, now 1030, ProductionTime 60 gives elapsed 30 and remains
            // 30, which Calculator turns into the cash price.
            int elapsed = (int)(now - Model.ProducingAt);
            int remains = itemData.ProductionTime - elapsed;
            int cash = Calculator.TimeToCashValue(remains);

            // double-check for canceling the use of cash
            if (cash > 0 && GameSettings.IsDoubleClickToUseCash
                && !FarmUI.Instance.IsCashUsageAlerted
                )
            {
                FloatingMessage.Create(L.Get("BuyAlert", true), FloatingUI.Instance.progress.btnComplete.gameObject);
                FarmUI.Instance.IsCashUsageAlerted = true;
                yield break;
            }

            if (!User.Instance.CheckCurrency("10200000", cash))
            {
                CashShopUI.OpenCashShop(null, "field_instant_complete");
                FarmUI.Instance.IsCashUsageAlerted = false;
                yield break;
            }

            if (HasFloatingUI)
            {
                StopProgress();
            }

            if (cash == 0)
            {
                Analytics.Logger.Action.Common("instant_complete_free", string.Empty);
            }
            else
            {
                Analytics.Logger.CashUsage.Common("instant_complete", itemData.Id, cash);
            }

            // Captured before the call because the success callback uses it to prefer a neighbour
            // growing the same crop.
            string objectCropId = cropId;

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new FieldInstanceCompleteAction(User.Instance.Context, ObjectId, remains) { GameObject = gameObject },
                false, false
            );
            yield return helper.StartCoroutine(
                (ResponseBase response) =>
                {
                    FarmUI.Instance.IsCashUsageAlerted = false;

                    // Re-reads the model from User.Instance.Facility so the field works from the
                    // record as it stands after the response.
                    Model = User.Instance.Facility[ObjectId];
                    CropLevel = GrowStep.Finish;

                    LocalPushNotification.RemoveProductionComplete(ObjectId);

                    StartCoroutine(SelectOtherField(ObjectId, objectCropId));

                    return true;
                },
                (ResponseBase response) =>
                {
                    FarmUI.Instance.IsCashUsageAlerted = false;

                    if (response.Result == ResultType.NotExistsData || response.Result == ResultType.Invalid)
                    {
                        return true;
                    }

                    return false;
                }
            );
        }

        /// <summary>
        /// Picks the nearest other field in progress by col and row distance, preferring the same
        /// crop on ties, and opens its progress after 0.1 seconds. Example: completed at (3,3) with
        /// wheat, corn at (3,5) and wheat at (4,4), both at distance 2: wheat wins whichever comes
        /// first; without a match, the first field met at that distance stays chosen.
        /// </summary>
        IEnumerator SelectOtherField(string objectId, string objectCropId)
        {
            if (!Farm.Instance.Terrain.Facilities.ContainsKey(objectId))
            {
                yield break;
            }

            Facility completedField = Farm.Instance.Terrain.Facilities[objectId];
            int col = completedField.Col;
            int row = completedField.Row;

            Field selectedField = null;
            int minDist = int.MaxValue;
            foreach(var pair in Farm.Instance.Terrain.Facilities)
            {
                if (pair.Value.Data.Type != FacilityType.Field
                    || objectId == pair.Key)
                {
                    continue;
                }
                int dist = Mathf.Abs(col - pair.Value.Col) + Mathf.Abs(row - pair.Value.Row);
                // Only strictly farther fields are skipped, so equal distances still reach the
                // same-crop tie-break.
                if (dist > minDist)
                {
                    continue;
                }

                if (pair.Value.Model.Producing.Count <= 0)
                {
                    continue;
                }

                string producingId = pair.Value.Model.Producing[0];
                Field checkField = pair.Value.gameObject.GetComponent<Field>();
                if (checkField.State == FacilityState.InProgress)
                {
                    if (dist < minDist || (dist == minDist && objectCropId == producingId))
                    {
                        minDist = dist;
                        selectedField = checkField;
                    }
                }
            }

            if (selectedField != null)
            {
                yield return new WaitForSeconds(0.1f);
                selectedField.ShowProgress();
            }

            yield return null;
        }

        /// <summary>
        /// The only entry is this field's own DataId; dropping it calls Gather, which checks that
        /// id against DataId.
        /// </summary>
        private void ShowGatherMenu()
        {
            FloatingMenu menu = FloatingUI.Instance.menu;

            List<string> List = new List<string>();
            List.Add(DataId);

            menu.Show(this, ObjectId, List);
            Select(gameObject);
        }

        private void Produce(string itemId)
        {
            StartCoroutine(ProduceCoroutine(itemId));
        }

        /// <summary>
        /// Waits for the produce lock shared by all fields, then checks that the field is empty and
        /// the item belongs to this facility, and spends one seed from the running count. The
        /// visuals change at once: menu count, spend animation, crop id and Seed. The lock is
        /// released before the server call, and the Producing loop starts only when the server
        /// accepts.
        /// </summary>
        private IEnumerator ProduceCoroutine(string itemId)
        {
            while (StaticObjects.Instance.FieldProduceLock)
            {
                yield return null;
            }
            
            StaticObjects.Instance.FieldProduceLock = true;

            if (Model.Producing.Count > 0)
            {
                StaticObjects.Instance.FieldProduceLock = false;
                yield break;
            }

            if ((itemData == null || itemData.Id != itemId)
                && !ConstData.Instance.Item.TryGetValue(itemId, out itemData)
                || itemData.FacilityId != DataId
                )
            {
                StaticObjects.Instance.FieldProduceLock = false;
                yield break;
            }

            // initiate
            if ( StaticObjects.Instance.FirstProduce )
            {
                StaticObjects.Instance.FieldLivestockUsingCount = User.Instance.GetItemCount(itemId);
            }

            // Example: with 3 seeds, FirstProduce sets the count to 3, and three fields in one
            // drag leave 2, 1, then 0. A fourth fails the check, and since FirstProduce is now
            // false no buy window opens.
            int spendCount = 1; // total count into Field = 1
            bool isFreeCrop;

            // check & spend material
            if (!CheckSpendMaterials(itemId, spendCount, out isFreeCrop))
            {
                StaticObjects.Instance.FieldProduceLock = false;
                yield break;
            }

            // at least once spend material.
            StaticObjects.Instance.FirstProduce = false;

            Deselect();

            dragSemaphore++;

            FloatingUI.Instance.menu.DecreaseItem(itemId);

            DropItem.SpendMaterials(itemData.Materials, gameObject);

            StaticObjects.Instance.FieldLivestockUsingCount -= spendCount;

            // Set before CropLevel. Model.Producing is empty here, so the setter keeps this id
            // instead of overwriting it and uses this item's material.
            this.cropId = itemId;
            this.CropLevel = GrowStep.Seed;

            StaticObjects.Instance.FieldProduceLock = false;

            SoundManager.Instance.PlaySound("produce_crops.ogg", SoundType.E_EFFECT_TYPE);

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new FieldProduceAction(User.Instance.Context, ObjectId, itemId, isFreeCrop) { GameObject = Farm.Instance.gameObject },
			    false, !Tutorial.Tutorial.Instance.IsEnable(null)
            );
            helper.StartCoroutine(
                    (ResponseBase response) =>
                    {
                        // Releases the increment made before the call, so drops onto this field
                        // are accepted again.
                        dragSemaphore--;
                        
                        if (HasFloatingUI && State == FacilityState.InProgress)
                        {
                            FloatingUI.Instance.progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
                        }

                        StartCoroutine(CoroutineProducing);

                        // The watering effect spawns one unit to the field's local right, only
                        // when the tile at (Col, Row + 1) is walkable.
                        if (!User.Instance.IsVisiting && Farm.Instance.Terrain.Tiles.IsWalkable(this.Col, this.Row + 1, null))
                        {
                           Effect.Effect.CreateWithPreload("Effect/WateringMelvator", transform.TransformPoint(1f, 0f, 0f));
                        }

                        if (GameSettings.IsNoticeField)
                        {
                            LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, 0);
                        }

                        return true;
                    }
                );
        }
        
        /// <summary>
        /// True when the running count covers the spend. Otherwise the menu and tooltip close. If a
        /// free crop is on offer, FreeCropsUI opens and the result is true with isFreeCrop set.
        /// Otherwise, only on the first produce of a gesture, a buy window opens with Produce as
        /// its callback, so buying retries the planting; the result is false.
        /// </summary>
        private bool CheckSpendMaterials(string itemId, int spendCount, out bool isFreeCrop)
        {
            isFreeCrop = false;
            int useCount = StaticObjects.Instance.FieldLivestockUsingCount;

            if (useCount >= spendCount)
            {
                return true;
            }

            // close exist UIs and override below
            FloatingUI.Instance.menu.Hide();
            FloatingUI.Instance.tooltip.Hide();

            if (User.Instance.CheckFreeCrop(itemId))
            {
                GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/FreeCropsUI.prefab");
                if (prefab != null)
                {
                    UIManager.Instance.Open(prefab);
                }

                isFreeCrop = true;

                return true;
            }

            if (StaticObjects.Instance.FirstProduce)
            {
                BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
                if (ui != null)
                {
                    ui.SetInfo(itemId, Produce);
                    ui.Show(itemId, spendCount, "field_produce");
                }
            }

            return false;
        }

        /// <summary>
        /// Per-frame growth loop: Seed below 40 percent of the time, Growing after. Example with
        /// ProductionTime 100: elapsed 30 gives Seed, and 50 gives Growing. At 100, remains is 0
        /// and the check after the yield ends the loop with Finish. Repeating the same step each
        /// frame costs little because the setter returns early on an unchanged value.
        /// </summary>
        private IEnumerator Producing()
        {
            ItemData itemData;

            if (Model.Producing.Count == 0
                || !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData))
            {
                CropLevel = GrowStep.Empty;
                yield break;
            }

            // initial state.
            CropLevel = GrowStep.Seed;

            while (true)
            {
                long now = Timer.GetTimestamp();
                int elapsed = (int)(now - Model.ProducingAt);
                int remains = itemData.ProductionTime - elapsed;
                float ratio = (float)elapsed / (float)itemData.ProductionTime;

                if (ratio < 0.4)
                {
                    CropLevel = GrowStep.Seed;
                }
				else 
				{
					CropLevel = GrowStep.Growing;
				}

                if (HasFloatingUI)
                {
                    FloatingProgress progress = FloatingUI.Instance.progress;
                    // Progress bar fill is the used share of the time; with remains 25 of 100 it
                    // reads 0.75.
                    progress.Value = 1f - (float)remains / (float)itemData.ProductionTime;
                    progress.Time = remains;
                }

                yield return null;

                // complete
                if (remains <= 0)
                {
                    break;
                }
            }

            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
                HasFloatingUI = false;
            }

            CropLevel = GrowStep.Finish;
        }

        /// <summary>
        /// One-shot form of the Producing calculation, used while visiting, so the stage stays
        /// fixed until SetInfo runs again.
        /// </summary>
        private void GetCropLevel()
        {
            ItemData itemData;

            if (Model.Producing.Count == 0
                || !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData))
            {
                CropLevel = GrowStep.Empty;
                return;
            }

            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - Model.ProducingAt);
            int remains = itemData.ProductionTime - elapsed;
            float ratio = (float)elapsed / (float)itemData.ProductionTime;

            if (remains <= 0)
            {
                CropLevel = GrowStep.Finish;
            }
            else if (ratio < 0.4)
            {
                CropLevel = GrowStep.Seed;
            }
            else
            {
                CropLevel = GrowStep.Growing;
            }
        }

        private void Gather(string dataId)
        {
            StartCoroutine(GatherCoroutine(dataId));
        }

        /// <summary>
        /// Waits for the gather lock shared by all fields, checks that the dropped id is this
        /// field's and something is growing, then checks warehouse room for two items. The field is
        /// emptied at once and the sound, effect and delayed reward events run before the server
        /// replies. On success the notification is removed, and any extra material is granted after
        /// the effect.
        /// </summary>
        private IEnumerator GatherCoroutine(string dataId)
        {
            while (StaticObjects.Instance.FieldGatherLock)
            {
                yield return null;
            }
            
            StaticObjects.Instance.FieldGatherLock = true;

            if (DataId != dataId || Model.Producing.Count <= 0)
            {
                StaticObjects.Instance.FieldGatherLock = false;
                yield break;
            }
            
            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
            }
            Deselect();
                
            string itemId = Model.Producing[0];
            
            if (itemData == null  || itemData.Id != itemId)
            {
                if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
                {
                    StaticObjects.Instance.FieldGatherLock = false;
                    yield break;
                }
            }

            string warehouseId = User.Instance.FindWarehouseId(itemId);

            // Example: capacity 50 and 47 stored: the first gather checks 49 and passes, leaving
            // the count at 49; the next checks 51 and fails, so the storage expansion prompt
            // opens.
            int earnCount = 2; // total count from Field = 2

            if (StaticObjects.Instance.FirstProduce && User.Instance.Warehouse[warehouseId] != null)
            {
                StaticObjects.Instance.FieldLivestockUsingCount = User.Instance.Warehouse[warehouseId].GetTotalCount();
            }

            if (!CheckEarnMaterials(warehouseId, earnCount))
            {
                CommonHelper.ShowStorageExpansion(warehouseId);
                StaticObjects.Instance.FieldGatherLock = false;
                yield break;
            }

            StaticObjects.Instance.FieldLivestockUsingCount += earnCount;
            StaticObjects.Instance.FirstProduce = false;

            dragSemaphore++;

            CropLevel = GrowStep.Empty;
            StaticObjects.Instance.FieldGatherLock = false;


            // Falls back to a plain PlaySound when the pooled player returns null.
            if (null == SoundManager.Instance.PlaySoundByPool("se054_hervest_vegetable.ogg"))
            {
                SoundManager.Instance.PlaySound("se054_hervest_vegetable.ogg", SoundType.E_EFFECT_TYPE);
            }
                
            float gatherStartTime = Time.time;
        
            // Effect
            Effect.Effect cropEffect = Effect.Effect.CreateWithPreload(
                string.Format ("Effect/{0}", itemId), transform.position
            );
            // Looks for the effect under "Effect/<itemId>" first, then under "<itemId>.prefab".
            if ( null == cropEffect )
            {
                cropEffect = Effect.Effect.Create(
                    string.Format ("{0}.prefab", itemId),transform.position
                );
            }

            // Read now because ShowAfterEffectCoroutine destroys the effect object after about one
            // second, which can be before the server replies.
            float effectDuration = cropEffect.duration;

            StartCoroutine(
                ShowAfterEffectCoroutine(cropEffect.gameObject, gatherStartTime, itemData.ProductionExp, itemId, earnCount)
            );

            FieldGatherAction action = new FieldGatherAction(User.Instance.Context, ObjectId);
            action.GameObject = Farm.Instance.gameObject;

            // Copied so the callback can still remove the notification after this component is
            // destroyed; the this == null test relies on Unity's equality for destroyed objects.
            string objectId = ObjectId;

            ActionHelper<ResponseExpandMaterial> helper = new ActionHelper<ResponseExpandMaterial>(
                action, false, !Tutorial.Tutorial.Instance.IsEnable(null)
            );
            helper.StartCoroutine(
                (ResponseExpandMaterial response) =>
                {
                    LocalPushNotification.RemoveProductionComplete(objectId);

                    if (this == null) // destroyed
                    {
                        return true;
                    }
                
                    dragSemaphore--;

                    if (!string.IsNullOrEmpty(response.ExpandMaterialId))
                    {
                        // Example: effect duration 2.0 and a reply 0.5 seconds after the gather
                        // give a wait of 1.5 plus 0.3, so the material appears 1.8 seconds later.
                        float cropEffectWaitTime = Time.time - gatherStartTime;
                        EarnExpandMaterial(response.ExpandMaterialId, effectDuration - cropEffectWaitTime);
                    }

                    return true;
                }
            );
        }

        /// <summary>
        /// False when the warehouse model or its setting row for that id and level is missing;
        /// otherwise checks that the running count plus the new items fits the capacity.
        /// </summary>
        private bool CheckEarnMaterials(string warehouseId, int earnCount)
        {
            WarehouseModel warehouse = User.Instance.Warehouse[warehouseId];
            if (warehouse == null)
            {
                return false;
            }

            WarehouseSettingData data = ConstData.Instance.WarehouseSetting.Find(
                (WarehouseSettingData x) =>
                {
                    return x.FacilityId == warehouseId && x.Level == warehouse.Level;
                }
            );
            if (data == null)
            {
                return false;
            }

            return (StaticObjects.Instance.FieldLivestockUsingCount + earnCount) <= data.Capacity;
        }

        /// <summary>
        /// Extra pause after the crop effect before the expand material is shown.
        /// </summary>
        private const float expandMaterialEffectWaitTime = 0.3f;

        /// <summary>
        /// Holds the rewards until one second after the gather began. Example: started 0.2 seconds
        /// ago, it waits 0.8, then destroys the effect and fires the experience and item events.
        /// </summary>
        private IEnumerator ShowAfterEffectCoroutine(GameObject effectObj, 
                                                     float gatherStartTime, int exp, string itemId, int count)
        {
			float elapsed = Time.time - gatherStartTime;
			float eventWaitingSeconds = 1f - elapsed; 
			if (eventWaitingSeconds > 0f)
			{
				yield return new WaitForSeconds(eventWaitingSeconds);
			}
			
			Destroy (effectObj);
			User.Instance.EventEarnExp (this.gameObject, exp);
			User.Instance.EventEarnItem (this.gameObject, itemId, count);
        }

        private void EarnExpandMaterial(string expandMaterialId, float cropEffectWaitTime)
        {
            StartCoroutine(EarnExpandMaterialAsync(expandMaterialId, cropEffectWaitTime + expandMaterialEffectWaitTime));
        }

        /// <summary>
        /// A total wait of zero or less, as when the reply comes long after the effect ended,
        /// grants the single item at once.
        /// </summary>
        private IEnumerator EarnExpandMaterialAsync(string expandMaterialId, float waitTime)
        {
            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }
            User.Instance.EventEarnItem ( this.gameObject, expandMaterialId, 1 );
        }
    }
}
