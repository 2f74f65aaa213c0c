/*
 * Drives one livestock object on the farm. A coroutine-based state machine picks its behaviour,
 * and the model's producing list and ProducingAt timestamp decide whether it is hungry, producing
 * or finished. Feeding, rushing and collecting the product go through server actions. Setting
 * State stops the coroutine named by the unit's current state and starts the one named after the
 * new value, so Idle, InProgress and Complete are looked up by name. Feeding and gathering update
 * the scene first and then send the action, using locks shared through StaticObjects so only one
 * animal runs those checks at a time. A newly bought animal floats under the pointer, lands on a
 * matching cage, and becomes owned only after the buy action returns its object id.
 */
using System.Collections;
using Melvator.Action;
using Melvator.Data;
using Melvator.Effect;
using Melvator.Farm.Unit;
using Melvator.GameAction.Livestock;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Types;
using Melvator.Util;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 가축 클래스
    /// </summary>
    public class Livestock : Facility
    {
        /// <summary>
        /// Movement and animation component added in Start. All wandering, facing and animation
        /// calls go through it, and its currentState string names the state coroutine that is
        /// running.
        /// </summary>
        protected LivestockUnit unit;
        /// <summary>
        /// Pause flag for wandering, set by PauseWalk and cleared by ResumeWalk or SetInfo. It
        /// forces idle animations and breaks out of a walk, and it is separate from the inherited
        /// IsDragging used while placing a new animal.
        /// </summary>
        protected bool isDragging = false;
        /// <summary>
        /// Remaining production time, recomputed each frame by Producing and once by SetInfo when
        /// visiting. It is ProductionTime minus elapsed time, so it reaches zero or below once
        /// production is done.
        /// </summary>
        protected int remainTime = 0;
        /// <summary>
        /// Counts feed requests in flight. OnMenuDragOver raises it around Produce, and
        /// ProduceCoroutine raises it until the server answers. While it is above zero, new drags
        /// are ignored and ShowProgress does not hook the instant-complete button.
        /// </summary>
        protected int dragSemaphore = 0;
        /// <summary>
        /// Cached item produced by this animal's DataId. ProduceCoroutine looks it up again only
        /// when it is missing or made by another facility type.
        /// </summary>
        private ItemData itemData = null;
        /// <summary>
        /// Set when the InProgress loop starts, so Complete does not start a second wandering loop.
        /// </summary>
        private bool isInProgress = false;

        /// <summary>
        /// Name of the Producing coroutine, passed to StartCoroutine as a string in SetInfo and
        /// after a successful feed.
        /// </summary>
        protected const string CoroutineProducing = "Producing";

        #region Properties

        /// <summary>
        /// Reading returns the model's livestock state. Writing switches coroutines instead of
        /// storing a field, so the getter reflects the model and not which coroutine was started
        /// last.
        /// </summary>
        public FacilityState State
        {
            get
            {
                return this.Model.GetLivestockState();
            }
            set
            {
                // state 에 해당하는 코루틴을 실행한다.
                if (!string.IsNullOrEmpty(this.unit.currentState))
                    StopCoroutine(this.unit.currentState);
                StopCoroutine(FacilityState.InProgress.ToString());
                isInProgress = false;

                // The enum name is stored and used as the coroutine name, so each FacilityState
                // value assigned here needs a coroutine method with exactly that name on this
                // component.
                this.unit.currentState = value.ToString();
                StartCoroutine(this.unit.currentState);
            }
        }

        #endregion

        /// <summary>
        /// Use this for initialization.
        /// 초기화를 수행한다.
        /// </summary>
        private void Start()
        {
            // A new LivestockUnit is added each time Start runs, and it must exist before SetInfo
            // because the state coroutines drive it.
            this.unit = gameObject.AddComponent<LivestockUnit>();

            if (null != this.unit)
                this.unit.OwnerCage = this.GetCage();
          
            this.unit.minMoveDistance = 0.5f;

            // Cows get a larger radius, slower movement and slower turning; every other animal
            // type shares the second set of values.
            if (DataId.Equals(Define.CowId))
            {
                this.unit.radius = 1f;
                this.unit.moveSpeed = 0.2f;
                this.unit.turnSpeed = 2f;
            }
            else
            {
                this.unit.radius = 0.6f;
                this.unit.moveSpeed = 0.3f;
                this.unit.turnSpeed = 5f;
            }

            // SetInfo runs last so the unit is configured before any state coroutine moves or
            // animates it.
            this.SetInfo();
        }

        /// <summary>
        /// //정보를 설정한다.
        /// </summary>
        public void SetInfo()
        {
            // Clears the pause flag, the drag counter and the shared gather lock, so a reload does
            // not leave feeding or gathering blocked.
            dragSemaphore = 0;
            isDragging = false;
            StaticObjects.Instance.LivestockGatherLock = false;
            // Places the animal at a position supplied by the cage, or at the fixed fallback from
            // GetPosition when the cage cannot be found.
            transform.position = GetPosition();

            var cage = GetCage();
            if (null != cage)
                cage.UpdateNeighbors();

            //방문 농장 
            if (User.Instance.IsVisiting)
            {
                // While visiting, no Producing loop runs. The state is worked out once from the
                // model, and only the coroutines that state starts keep running.
                StopAllCoroutines();
            
                //생산품을 가지고 있지 않으면
                if (0 == this.Model.Producing.Count)
                {
                    State = FacilityState.Idle;
                    return;
                }

                ItemData itemData;
                if (false == ConstData.Instance.Item.TryGetValue(this.Model.Producing[0], out itemData))
                {
                    State = FacilityState.Idle;
                    return;
                }

                long now = Timer.GetTimestamp();
                // Elapsed time is the difference from ProducingAt, truncated to int. For example,
                // ProductionTime 300 with 120 elapsed leaves 180 and picks InProgress; 300 or more
                // elapsed leaves zero or less and picks Complete.
                int elapsed = unchecked(((int)(now - this.Model.ProducingAt)));
                remainTime = itemData.ProductionTime - elapsed;

                if (0 < remainTime)
                    State = FacilityState.InProgress;
                else
                    State = FacilityState.Complete;
            }
            else
            {
                // For the owner, Producing decides the state from the model and keeps ticking the
                // remaining time.
                StartCoroutine(CoroutineProducing);
            }
        }

        protected void OnClick()
        {
            // Clicks are ignored while a purchase waits on the server or edit mode is on. The
            // click sound plays before the tutorial and visiting checks, so it is heard even when
            // the click then does nothing.
            if (true == waitServerBuy)
                return;

            if (Farm.Instance.EditModeMgr.IsOnEditMode())
                return;

            PlaySoundByClick();

            if (false == Tutorial.Tutorial.Instance.IsEnable(this))
                return;

            if (User.Instance.IsVisiting)
                return;

            // Marks the start of a new feeding session, so the next ProduceCoroutine re-reads the
            // player's feed count into FieldLivestockUsingCount.
            StaticObjects.Instance.FirstProduce = true;
            Cage cage = GetCage();
            if (null != cage)
            {
                // A successful cage gather ends the click. Otherwise the cage menu opens and the
                // progress bar is shown too; with no cage, only the progress bar is shown.
                if (true == cage.Gather())
                    return;
                else
                    cage.ShowMenu();
            }

            this.ShowProgress();
        }
        /// <summary>
        /// 배치위치가 유효한지 확인하고, 유효한 위치라면 착지시킨다.
        /// </summary>
	    public override bool Land()
	    {
            // Only an unowned animal that is still floating can land, which makes this the
            // placement step of a new purchase. Every other call returns false without side
            // effects.
            if (false == IsFloating || true == HasOwnerShip)
                return false;

            // Clearing IsDragging here also ends the Dragging loop on its next check.
            IsPressed = IsFloating = IsDragging = false;
            bool result = true;

            int col, row;
            Coordinate.GetIndexByScreenPoint(Input.mousePosition, out col, out row);

            string facilityId;
            User.Instance.GetFacilityAt(col, row, out facilityId);
            bool isLandable = false;

            Cage cage = null;

            // Landing is allowed only when the cell under the pointer belongs to a Cage that
            // accepts this animal. Any other facility, or an empty cell, leaves isLandable false.
            if (string.IsNullOrEmpty(facilityId) == false)
            {
                cage = Farm.Instance.Terrain.Facilities[facilityId] as Cage;
                if (null != cage)
                    isLandable = cage.IsLandable(this);
            }
            // 착지할 수 없으므로, 악세사리 색상을 원래대로 돌린다.
            if (null != color)
            {
                // Whatever the outcome, the placement tint is removed here: translucent in
                // translucence mode, original batched materials for dynamic batch types, otherwise
                // plain white.
                if(Farm.Instance.EditModeMgr.IsOnTranslucenceMode() && EditModeBase.IsTranslucenceType(Data))
                {
                    ChangeToTranslucence();
                }
                else if (BatchObjectManager.Instance.IsDynamicBatchType(Data.Type))
                {
                    var customBatchedColorObject = this.color as BatchedColorObject;
                    if(null != customBatchedColorObject)
                    {
                        customBatchedColorObject.Set(Color.white);
                        customBatchedColorObject.SetRenderersOriginalMaterial();
                    }
                }
                else
                {
                    color.Set(Color.white);
                }
            }

            if(false == Farm.Instance.EditModeMgr.IsOnMarkingMode())
                Farm.Instance.HideGrid();

            // An unlandable drop destroys the unbought object instead of leaving it floating.
            if (false == isLandable)
            {
                var targetObject = gameObject;
                FloatingMessage.Create(ResultType.NotLandableLivestock, targetObject);
                Destroy(gameObject);
                return false;
            }

            // StrParams[0] of the animal data must equal the cage's DataId, and IntParams[0] of
            // the cage data is its capacity. For example, with capacity 5 and 5 animals already in
            // the model, the drop is refused and the object destroyed.
            if (null != cage && cage.DataId == Data.StrParams[0])
            {
                int max = cage.Data.IntParams[0];
                if (max <= cage.Model.Livestocks.Count)
                {
                    FloatingMessage.Create(L.Get("Text.LivestockFull"), gameObject);
                    Destroy(gameObject);
                    return false;
                }

                // The purchase continues asynchronously through ContinueBuy or CancelBuy, and Land
                // returns true while that is pending.
                CommonHelper.TryBuyFacility(DataId, this.ContinueBuy, this.CancelBuy);
            }
            else
            {
                // A landable cage of a different type ends here, and the bottom bar slides back up
                // for the next choice.
                FloatingMessage.Create(ResultType.NotLandableLivestock, gameObject);
                Destroy(gameObject);
                FarmUI.Instance.bottom.SlideUp();
                result = false;
            }

            return result;
        }

        public void ContinueBuy(string dataId)
        {
            int col, row;
            // Purchase confirmation callback. It resolves the cage again from the animal's current
            // world position and re-checks it, because the check in Land happened before the
            // confirmation. Any mismatch returns and leaves the object as it is.
            Coordinate.GetIndexByWorldPoint(transform.position, out col, out row);

            string facilityId;
            User.Instance.GetFacilityAt(col, row, out facilityId);
            if(string.IsNullOrEmpty(facilityId))
            {
                return;
            }

            Facility facility;
            if (false == Farm.Instance.Terrain.Facilities.TryGetValue(facilityId, out facility))
            {
                return;
            }

            var cage = facility as Cage;
            if (null == cage)
                return;

            if (cage.IsLandable(this) == false)
                return;

            // Ownership is taken only inside LivestockBuyAsync, after the server replies.
            StartCoroutine(LivestockBuyAsync(cage));
        }

        public void CancelBuy(string dataId)
        {
            // Cancelling the purchase removes the unbought animal.
            Destroy(gameObject);
        }

        protected IEnumerator LivestockBuyAsync(Cage cage)
        {
            // waitServerBuy blocks clicks and feed drags on this object until it is cleared below
            // or by ServerCallback.
            waitServerBuy = true;
            var action = new LivestockBuyAction(User.Instance.Context, this.DataId, cage.ObjectId);
            action.GameObject = gameObject;
            var helper = new ActionHelper<ResponseObjectId>(action, false, false == Tutorial.Tutorial.Instance.IsEnable());
            helper.ServerCallback = (response) =>
                {
                    // An error response leaves waitServerBuy set; any other response clears it as
                    // soon as the server answers.
                    if (true == response.IsError())
                        return;

                    waitServerBuy = false;
                };

            yield return helper.StartCoroutine(
                //서버 콜백
                (response) =>
                {
                    // The server-issued object id links this component to the user's facility
                    // model. The cage model is refreshed so its livestock list includes the new
                    // animal.
                    this.ObjectId = helper.Response.objectId;
                    this.HasOwnerShip = true;
                    this.Model = User.Instance.Facility[this.ObjectId];
                    cage.UpdateModel(User.Instance.Facility[cage.ObjectId]);
                    cage.UpdateNeighbors();

                    // With MoveLevel 0 the animal snaps to a cage position; otherwise it stays
                    // where it was dropped.
                    if (Data.MoveLevel == 0)
                        transform.position = GetPosition();

                    // 가축을 추가한다.
                    Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);

                    // The bottom bar comes back only while the cage still has room. For example,
                    // with capacity 5 it slides up after the fourth animal but not after the
                    // fifth.
                    int max = cage.Data.IntParams[0];
                    if (max > cage.Model.Livestocks.Count)
                        FarmUI.Instance.bottom.SlideUp();

                    // Start set the owner cage from the model before the purchase, so it is set
                    // again now that the animal belongs to this cage.
                    if (null != this.unit)
                        this.unit.OwnerCage = cage;

                    if (Farm.Instance.EditModeMgr.IsOnEditMode())
                        Farm.Instance.EditModeMgr.OnAddFacility(this);

                    return true;
                }
                ,
                //실패
                (response) =>
                {
                    // A failed purchase triggers a reconnect instead of a local rollback.
                    Farm.Instance.Reconnect();
                    return false;   //게임 삭제 해야한다
                }, false);

            // Outside the tutorial, the flag is cleared once the request finishes, whatever the
            // result. In the tutorial, only a non-error ServerCallback clears it.
            if (false == Tutorial.Tutorial.Instance.IsEnable())
            {
                waitServerBuy = false;
            }
        }

        /// <summary>
        /// What to do when the state is Floating.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Floating()
        {
            // Yields one frame and ends; a floating animal is moved by Dragging and placed by
            // Land.
            yield return null;
        }

        /// <summary>
        /// What to do when the state is Dragging.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Dragging()
        {
            IsDragging = true;

            // Holds the camera so pointer movement moves the animal and not the view; the camera
            // is released after the loop.
            MainCamera.Instance.Hold();
            // The loop ends on mouse release, or when IsDragging is cleared elsewhere, such as by
            // Land.
            while (IsDragging)
            {
                //착지 버튼을 누르면 Land 함수가 호출되므로 while문에서 빠져 나온다. 
                if (Input.GetMouseButtonUp(0))
                    break;

                //액세사리 색상을 변환한다.
                if (null != color)
                {
                    int col, row;
                    Coordinate.GetIndexByScreenPoint(Input.mousePosition, out col, out row);

                    string facilityId;
                    User.Instance.GetFacilityAt(col, row, out facilityId);
                    bool isLandable = false;
                    if (string.IsNullOrEmpty(facilityId) == false)
                    {
                        Facility facility = null;
                        if (Farm.Instance.Terrain.Facilities.TryGetValue(facilityId, out facility))
                        {
                            if (null != facility)
                            {
                                var cage = facility as Cage;
                                if (null != cage)
                                    isLandable = cage.IsLandable(this);
                            }
                        }
                    }

                    // The tint shows live whether a drop here would pass the same cage test that
                    // Land uses.
                    if (true == isLandable)
                        color.Set(Color.white);
                    else
                        color.Set(ColorObject.NotLandableColor);
                }

                //현재 마우스 포인트에 검사할 오브젝트를 위치시킨다.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Intersects the pointer ray with the plane y = 0. For origin (0, 10, 0) and
                // direction (0, -0.5, 0.5), the factor is 10 / -0.5 = -20, giving (0, 10, 0) + 20
                // × (0, -0.5, 0.5) = (0, 0, 10).
                Vector3 xzIntersect = ray.origin - ray.origin.y / ray.direction.y * ray.direction;
                transform.position = xzIntersect;

                yield return null;
            }

            // An owned animal is never landed here, so releasing the mouse completes placement
            // only for a new purchase.
            if (false == HasOwnerShip)
                Land();

            IsDragging = false;

            MainCamera.Instance.Release();
        }

        protected virtual IEnumerator Idle()
        {
            // The hungry animation plays and rotation resets; the animal then stands still until
            // it is fed.
            unit.PlayAni(StateType.Hungry.ToString());
            transform.eulerAngles = Vector3.zero;
            yield return null;
        }

        protected virtual IEnumerator InProgress()
        {
            // The loop never ends by itself; it stops only when its coroutine is stopped.
            isInProgress = true;
            while (true)
            {
                // Range(0, 11) yields 0 to 10. In 10 of 11 rounds, and always while paused, the
                // animal idles for 2 to 5 seconds; only a 0 makes it walk.
                int motion = UnityEngine.Random.Range(0, 11);
                if (motion > 0 || isDragging == true)
                {
                    int idleAniType = UnityEngine.Random.Range(1, 3);
                    StateType aniType;
                    if (idleAniType == 1)
                        aniType = StateType.Idle1;
                    else
                        aniType = StateType.Idle2;

                    // Random facing: Range(0, 2) yields 0 or 1, converted to false or true.
                    unit.SetAniDir(System.Convert.ToBoolean(UnityEngine.Random.Range(0, 2)));
                    unit.PlayAni(aniType.ToString());
                    unit.weight = 10f;
                    yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
                }
                else
                {
                    unit.PlayAni(StateType.Walk.ToString());
                    unit.weight = UnityEngine.Random.Range(1f, 5f);
                    yield return null;

                    // A walk targets a random point from the cage and steps each frame until Move
                    // returns false, the animal is paused, or more than 500 steps have run. A new
                    // round is then chosen.
                    int count = 0;
                    Vector3 pos = GetPosition();
                    unit.SetAniDir(pos);
                    while (unit.Move(pos))
                    {
                        count++;
                        if (isDragging == true || count > 500)
                            break;
                        yield return null;
                    }
                }
            }
        }

        protected virtual IEnumerator Complete()
        {
            // Starts the wandering loop unless it is running, so a finished animal keeps moving
            // like a producing one.
            if(isInProgress == false)
                StartCoroutine(FacilityState.InProgress.ToString());
            yield return null;
        }

        protected virtual Vector3 GetPosition()
        {
            // Used both for placement and for walk targets. When the cage cannot be resolved, a
            // fixed fallback vector is returned.
            Cage cage = this.GetCage();
            if (null == cage)
                return new Vector3(0, -3, 0);

            return cage.GetMovePosition();
        }

        protected void OnMenuDragOver(string itemId)
        {
            // Called when feed from the floating menu is dragged over this animal. The menu has to
            // target this animal's cage or this animal itself.
            if (true == waitServerBuy)
                return;

            FloatingMenu menu = FloatingUI.Instance.menu;
            if (false == menu.GetTargetId().Equals(this.Model.Cage) &&
                false == menu.IsTarget(ObjectId))
                return;

            if (dragSemaphore > 0)
                return;

            // Produce runs ProduceCoroutine up to its first yield at once. When the lock is free,
            // that coroutine adds its own count, so the counter goes 1, 2 and back to 1, and stays
            // raised until the server replies. Repeated drag-overs do nothing in the meantime.
            dragSemaphore++;
            // Only an idle, hungry animal accepts feed.
            if (this.State == FacilityState.Idle)
                Produce(itemId);
            dragSemaphore--;
        }

        /// <summary>
        /// 진행바를 보여준다.
        /// </summary>
        public void ShowProgress()
        {
            // The progress bar is not shown when the tutorial blocks it.
            if (false == Tutorial.Tutorial.Instance.IsEnable())
                return;

            // HasFloatingUI marks this animal as the owner of the shared progress bar, so
            // Producing updates it and StopProgress hides it.
            HasFloatingUI = true;
            var progress = FloatingUI.Instance.progress;

            // No product means hungry, shown as an empty bar.
            if (0 == this.Model.Producing.Count)
            {
                progress.Value = 0f;
                progress.Show(gameObject, L.Facility(this.DataId));
                progress.labelTime.text = L.Get("Hungry");
            }
            else
            {
                string itemId = this.Model.Producing[0];
                ItemData itemData;
                if (false == ConstData.Instance.Item.TryGetValue(itemId, out itemData))
                    return;

                progress.Show(gameObject, L.Item(itemId));
                if (this.State == FacilityState.Complete)
                {
                    progress.Value = 1f;
                    progress.labelTime.text = L.Get("Complete");
                }
                else
                {
                    // The bar starts empty with the full production time; the Producing loop fills
                    // in the real values each frame.
                    progress.Value = 0f;
                    progress.Time = itemData.ProductionTime;
                    // While a feed request is in flight, the instant-complete button stays
                    // unhooked; the success callback in ProduceCoroutine hooks it later.
                    if (0 >= dragSemaphore)
                        progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
                }
            }

            // Closing the bar calls StopProgress.
            progress.SetInterruptCallback(this.StopProgress);
        }

        protected void OnInstantComplete()
        {
            StartCoroutine(OnInstantCompleteAsync());
        }

        protected IEnumerator OnInstantCompleteAsync()
        {
            // Rushing needs a current product with known item data.
            if (0 == this.Model.Producing.Count)
                yield break;

            string itemId = this.Model.Producing[0];
            ItemData itemData;
            if (false == ConstData.Instance.Item.TryGetValue(itemId, out itemData))
                yield break;

            long now = Timer.GetTimestamp();
            int elapsed = unchecked(((int)(now - this.Model.ProducingAt)));
            int remains = itemData.ProductionTime - elapsed;
            // The premium cost is derived from the remaining time by Calculator.TimeToCashValue.
            int cash = Calculator.TimeToCashValue(remains);

            // With the double-click setting on, the first press of a paid rush only shows an alert
            // and arms IsCashUsageAlerted; the next press skips the alert and continues. A cost of
            // 0 never alerts.
            if (0 < cash && GameSettings.IsDoubleClickToUseCash && false == FarmUI.Instance.IsCashUsageAlerted)
            {
                FloatingMessage.Create(L.Get("BuyAlert"), FloatingUI.Instance.progress.btnComplete.gameObject);
                FarmUI.Instance.IsCashUsageAlerted = true;

                yield break;
            }

            // Without enough of that currency, the cash shop opens and the alert is disarmed, so
            // the next attempt starts with the alert again.
            if (false == User.Instance.CheckCurrency("10200000", cash))
            {
                CashShopUI.OpenCashShop(null, "livestock_instant_complete");
                FarmUI.Instance.IsCashUsageAlerted = false;
                yield break;
            }

            // The remaining time computed above is sent with the request.
            var action = new LivestockInstanceCompleteAction(User.Instance.Context, this.ObjectId, remains);
            action.GameObject = gameObject;
            var helper = new ActionHelper<ResponseBase>(action, false, false);
            yield return helper.StartCoroutine(
                (response) =>
                {
                    FarmUI.Instance.IsCashUsageAlerted = false;
                    // The result is applied only if this animal's cage is still on the terrain.
                    // The model is reloaded, the state set to Complete, the cage menu reopened, an
                    // open progress bar rebuilt, and the scheduled completion notice removed.
                    if (Farm.Instance.Terrain.Facilities.ContainsKey(this.Model.Cage))
                    {
                        this.Model = User.Instance.Facility[this.ObjectId];
                        State = FacilityState.Complete;

                        var facility = Farm.Instance.Terrain.Facilities[this.Model.Cage];
                        var cage = facility.GetComponent<Cage>();
                        cage.ShowMenu();

                        if (this.HasFloatingUI)
                        {
                            HasFloatingUI = false;
                            FloatingUI.Instance.progress.Hide();
                            ShowProgress();
                        }

                        LocalPushNotification.RemoveProductionComplete(this.ObjectId);
                    }

                    return true;
                },
                (response) =>
                {
                    // Any outcome disarms the alert for the next rush.
                    FarmUI.Instance.IsCashUsageAlerted = false;
                    return false;
                });
        }

        protected void StopProgress()
        {
            // Only the animal that opened the shared progress bar may hide it.
            if (false == HasFloatingUI)
                return;

            HasFloatingUI = false;
            FloatingUI.Instance.progress.Hide();
        }

        protected void Produce(string menuId)
        {
            StartCoroutine(ProduceCoroutine(menuId));
        }
        
        private IEnumerator ProduceCoroutine(string menuId)
        {
            // LivestockProduceLock is shared by all animals, so feed checks run one at a time.
            // Each early exit below releases it.
            while(StaticObjects.Instance.LivestockProduceLock)
            yield return null;

            StaticObjects.Instance.LivestockProduceLock = true;

            // An animal that already has a product cannot be fed again.
            if (this.Model.Producing.Count > 0)
            {
                StaticObjects.Instance.LivestockProduceLock = false;
                yield break;
            }
            
            // Looks up the item made by this facility type, but only when the cache is empty or
            // belongs to another type.
            if (null == this.itemData || this.itemData.FacilityId != DataId)
                this.itemData = ConstData.Instance.Item.Find(delegate (ItemData x) { return x.FacilityId == this.DataId; });

            // The dragged item has to be the first material of that item. Any other feed, or an
            // item without materials, is ignored.
            if (null == this.itemData || null == this.itemData.Materials || this.itemData.Materials.Count <= 0 || menuId != this.itemData.Materials[0].DataId)
            {
                StaticObjects.Instance.LivestockProduceLock = false;
                yield break;
            }
            
            string itemId = this.itemData.Id;
           
            // On the first feed of a session, the player's stock of this feed is copied into
            // FieldLivestockUsingCount, and each feed then subtracts from that copy. With 3 in
            // stock, three animals are fed in one drag and the fourth fails the check.
            if (StaticObjects.Instance.FirstProduce == true)
                StaticObjects.Instance.FieldLivestockUsingCount = User.Instance.GetItemCount(menuId);

            int spendCount = 1;
            if (false == CheckSpendMaterials(menuId, spendCount))
            {
                StaticObjects.Instance.LivestockProduceLock = false;
                yield break;
            }

            StaticObjects.Instance.FieldLivestockUsingCount = unchecked((StaticObjects.Instance.FieldLivestockUsingCount - spendCount));

            StaticObjects.Instance.FirstProduce = false;

            // Held until the server answers and released in the success callback.
            dragSemaphore++;

            //액션을 보내기 전, 재료를 차감시킨다.
            FloatingUI.Instance.tooltip.Hide();
            // Materials are spent on screen and the state changes before the action is sent, so
            // feeding looks instant.
            DropItem.SpendMaterials(this.itemData.Materials, gameObject);

            //생산 진행으로 상태를 변경시킨후, 생산품목을 지정해주고, 메뉴에서 먹이를 감소 시킨다.
            State = FacilityState.InProgress;
            if (false == string.IsNullOrEmpty(menuId))
                FloatingUI.Instance.menu.DecreaseItem(menuId);

            
            SetPriority();
            // The lock is released before the network request, so other animals can be fed while
            // this one waits.
            StaticObjects.Instance.LivestockProduceLock = false;
            SoundManager.Instance.PlaySound("feed_feed.ogg");
            
            var action = new LivestockProduceAction(User.Instance.Context, ObjectId, itemId);
            action.GameObject = Farm.Instance.gameObject;
            var helper = new ActionHelper<ResponseBase>(action, false, false == Tutorial.Tutorial.Instance.IsEnable());
            yield return helper.StartCoroutine(
                (response) =>
                {
                    // On success, the instant-complete button is hooked if this animal's bar is
                    // open and still in progress. Producing restarts to tick the new timer, and a
                    // completion notice is scheduled when enabled.
                    dragSemaphore--;
                    if (this.HasFloatingUI && this.State == FacilityState.InProgress)
                        FloatingUI.Instance.progress.OnInstantComplete = new EventDelegate(OnInstantComplete);

                    StartCoroutine(CoroutineProducing);

                    if (GameSettings.IsNoticeLivestock)
                        LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, 0);
                    return true;
                },
                null, false);
        }

        private bool CheckSpendMaterials(string menuId, int spendCount)
        {
            int fieldLivestockUsingCount = StaticObjects.Instance.FieldLivestockUsingCount;

            // True when the session's local stock covers the spend; otherwise the menu and tooltip
            // close and false is returned.
            if(fieldLivestockUsingCount >= spendCount)
            {
                return true;
            }

            FloatingUI.Instance.menu.Hide();
            FloatingUI.Instance.tooltip.Hide();

            //처음 생산하기전에 체크
            if (StaticObjects.Instance.FirstProduce == true)
            {
                // Only on the first feed of a session does a shortfall offer to buy the feed,
                // passing Produce as the retry callback. Later shortfalls in the same session just
                // stop.
                BuyResourceUI buyResrouceUI = UIManager.Instance.Open<BuyResourceUI>();
                if (buyResrouceUI != null)
                {
                    buyResrouceUI.SetInfo(menuId, this.Produce);
                    buyResrouceUI.Show(menuId, spendCount, "livestock_produce");
                }
            }

            return false;
        }
        
        protected IEnumerator Producing()
        {
            ItemData itemData;
            // With no product or unknown item data, the animal goes back to Idle. Otherwise the
            // InProgress state coroutine starts and this loop runs beside it.
            if(0 == this.Model.Producing.Count || false == ConstData.Instance.Item.TryGetValue(this.Model.Producing[0], out itemData))
            {
                State = FacilityState.Idle;
                yield break;
            }
            State = FacilityState.InProgress;

            yield return null;

            while (true)
            {
                long now = Timer.GetTimestamp();
                // Recomputed every frame from ProducingAt rather than counted down, so time that
                // passed while the coroutine was not running is included.
                int elapsed = unchecked(((int)(now - this.Model.ProducingAt)));
                remainTime = unchecked(((int)(itemData.ProductionTime - elapsed)));

                //진행바가 보여지고 있으면 값변경.
                if (this.HasFloatingUI)
                {
                    FloatingProgress progress = FloatingUI.Instance.progress;
                    // Fill is the elapsed share: ProductionTime 60 with 15 remaining gives 1 -
                    // 15/60 = 0.75.
                    progress.Value = 1f - (float)remainTime / (float)itemData.ProductionTime;
                    progress.Time = remainTime;
                }

                //완료
                if (remainTime <= 0)
                {
                    // Finishing hands off to Complete and ends the loop.
                    ProduceComplete();
                    yield break;
                }

                yield return null;
            }
        }

        protected void ProduceComplete()
        {
            State = FacilityState.Complete;

            //진행바가 보여지고 있으면, 종료하고 다시 릴로드 해준다.
            if (this.HasFloatingUI)
            {
                HasFloatingUI = false;
                FloatingUI.Instance.progress.Hide();
                ShowProgress();
            }

            //수거함 갱신
            Cage cage = GetCage();
            if (null != cage)
                cage.UpdateProductList();
        }

        public void Gather()
        {
            StartCoroutine(GatherCoroutine());
        }
        
        private IEnumerator GatherCoroutine()
        {
            // LivestockGatherLock is shared by all animals and is also cleared by SetInfo. Each
            // exit below releases it.
            while (StaticObjects.Instance.LivestockGatherLock)
                yield return null;

            StaticObjects.Instance.LivestockGatherLock = true;

            Cage cage = GetCage();
            if (null == cage || 0 >= this.Model.Producing.Count )
            {
                StaticObjects.Instance.LivestockGatherLock = false;
                yield break;
            }

            //진행바가 보여지고 있으면, 종료하고 다시 릴로드 해준다.
            if (this.HasFloatingUI)
                FloatingUI.Instance.progress.Hide();

            string itemId = this.Model.Producing[0];
            ItemData itemData;
            if (false == ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                StaticObjects.Instance.LivestockGatherLock = false;
                yield break;
            }
            //창고에 넣을 수 있는지 체크 
            string capacityFullWarehouseId = string.Empty;
            // The product must fit into storage; when it does not, capacityFullWarehouseId names
            // the full warehouse.
            if (false == User.Instance.CheckEarnItem(itemId, 1, out capacityFullWarehouseId))
            {
                //창고공간이 부족합니다 메시지 처리
                //선물상자 오픈 창이 열려있는 경우 확장 팝업을 보여주지 않는다.
                //선물 , 우편 열려 있으면 선물함의 공간이 부족합니다.
                if (cage.ShowStorageUI)
                {
                    // The expansion dialog opens once each time the cage sets ShowStorageUI, and
                    // the flag is then cleared.
                    CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
                    cage.ShowStorageUI = false;
                }
                else if (2f < Time.time - cage.MsgTime)
                {
                    // Later storage messages are throttled to one per 2 seconds per cage. With
                    // MsgTime 10.0 and Time.time 11.5, the gap is 1.5 and nothing is shown.
                    cage.ShowMsg = true;
                    cage.MsgTime = Time.time;
                    FloatingMessage.Create(ResultType.FullStorage, cage.gameObject);
                }
                StaticObjects.Instance.LivestockGatherLock = false;
                yield break;
            }

            //생산완료로 상태를 변경
            State = FacilityState.Idle;
            // The animal returns to Idle locally before the server call, so it can be fed again
            // right away.
            SetPriority();

            //수령 이펙트 출력
            UIEffect.Create("FactoryGather", cage.plate.gameObject);

            //수거 품목 갱신
            cage.UpdateProductList();

            LocalPushNotification.RemoveProductionComplete(ObjectId);


            // The lock is released before the network request; the product list is refreshed again
            // once the server confirms.
            StaticObjects.Instance.LivestockGatherLock = false;

            //수거 액션을 보낸다.
            var action = new LivestockGatherAction(User.Instance.Context, ObjectId);
            action.GameObject = gameObject;
            var helper = new ActionHelper<ResponseBase>(action, false, false == Tutorial.Tutorial.Instance.IsEnable());
            yield return helper.StartCoroutine(
                (response) =>
                {
                    cage.UpdateProductList();
                    return true;
                },
                null, false);
        }

        // 농장 밖으로 나갈 시 이동을 멈춘다.
        public void PauseWalk()
        {
            // Pausing makes InProgress idle and break out of any walk, while FollowCage keeps the
            // animal at a fixed offset from its cage.
            isDragging = true;
            StartCoroutine(FollowCage());
        }

        protected IEnumerator FollowCage()
        {
            var cage = GetCage();
            // The offset is captured once. Each frame, after rendering, the animal moves to the
            // cage position plus that offset.
            Vector3 diffPos = transform.position - cage.transform.position;

            while (this.isDragging) {
                yield return new WaitForEndOfFrame();
                transform.position = cage.transform.position + diffPos;
            }
            // After ResumeWalk, the animal is placed beside the cage if it no longer fits where it
            // is.
            LandAtPossiblePosition(cage);
        }

        public void ResumeWalk()
        {
            isDragging = false;
        }

        // 남은 생산시간.
        public int GetRemainTime()
        {
            // Not refreshed after Producing ends, so after completion it keeps the last value,
            // which is zero or below.
            return remainTime;
        }

        public Cage GetCage()
        {
            // Returns null when the model has no cage id, the terrain has no facility with that
            // id, or that facility is not a Cage.
            if (string.IsNullOrEmpty(this.Model.Cage))
                return null;
            
            if (false == Farm.Instance.Terrain.Facilities.ContainsKey(this.Model.Cage))
                return null;

            return Farm.Instance.Terrain.Facilities[this.Model.Cage] as Cage;
        }

        // 농장 밖으로 나갔을 경우 우리 옆에 붙이는 함수.
        public void LandAtPossiblePosition(Cage cage)
        {
            // A position the cage already accepts is kept.
            if (cage.IsLandable(this)) {
                return;
            }
            Vector3 position = cage.GetLandablePosition(this);
            // Vector3.zero from GetLandablePosition is treated as no position found, and the
            // animal stays where it is.
            if (position == Vector3.zero) {
                return;
            }
            this.transform.position = position;
        }
    }
}
