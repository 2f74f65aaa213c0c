/*
 * Drives one fruit-tree facility on the farm. It swaps the tree, fruit and destroy child objects
 * and the collider to match the tree's state, runs a per-frame production timer, and sends server
 * actions for buying, landing, gathering, instant completion, removal and friend help. Taps enter
 * through OnClick and menu drags through OnMenuDragOver. Both branch on whether the player is
 * visiting another farm and on whether the model's level has reached the fruit-tree maximum. Each
 * server action runs through an ActionHelper coroutine whose success handler reloads Model from
 * User.Instance.Facility before it changes visuals. Awake must run before the State setter,
 * because Awake finds the children and records the collider's default size and center.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.Effect;
using Melvator.GameAction.Facility;
using Melvator.GameAction.FruitTree;
using Melvator.GameAction.Livestock;
using Melvator.GameAction.Friend;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Melvator.Farm
{
    public class FruitTree : Facility
    {
        /// <summary>
        /// Child named "tree", shown in every state except Complete. Awake assigns it by name,
        /// replacing any inspector value when such a child exists.
        /// </summary>
        public GameObject tree;
        public GameObject fruit;

        /// <summary>
        /// Removal visual. Awake and every State change keep it hidden; only DestroyTreeAnimation
        /// shows it.
        /// </summary>
        private GameObject destroy;
        /// <summary>
        /// Help effect instance parented to this tree. While it is set, SetInfo and RequestHelp do
        /// not create another one, and Revive and DestroyTree destroy it.
        /// </summary>
        private GameObject helpObject;

        private BoxCollider boxCollider;
        /// <summary>
        /// Collider size and center captured in Awake. They are the fallback when the visible tree
        /// or fruit child has no BoxCollider of its own.
        /// </summary>
        private Vector3 colliderSize;
        private Vector3 colliderCenter;

        /// <summary>
        /// Stops Revive from starting a second request while the first is still running after
        /// repeated taps.
        /// </summary>
        private bool isReviving = false;

        public TreeGroup TreeGroup;

        /// <summary>
        /// Menu item id for gathering ripe fruit. ShowMenu offers it below maximum level, and
        /// OnMenuDragOver compares dropped items against it.
        /// </summary>
        private readonly string basketId = "6101";
        /// <summary>
        /// Must equal the name of the Producing method. The coroutine is started and stopped by
        /// string, and StopCoroutine(string) only stops coroutines that were started by string.
        /// </summary>
        private const string CoroutineProducing = "Producing";
        /// <summary>
        /// Animator state played on the fruit child when the tree turns Complete.
        /// </summary>
        private readonly string Ripen = "Ripen";
        /// <summary>
        /// The getter reads the state from the model; the setter body only updates visuals. It
        /// shows the tree for every state except Complete, shows the fruit only for Complete,
        /// copies the visible child's BoxCollider onto this object's collider and always hides the
        /// destroy child.
        /// </summary>
        public FacilityState State
        {
            get { return Model.GetFruitTreeState(); }
            set
            {
                if (tree != null)
                {
                    tree.SetActive(value != FacilityState.Complete);

                    if (value != FacilityState.Complete)
                    {
                        // Using the visible child's collider makes the tap area follow the shape
                        // shown on screen. Without a child collider, the values recorded in Awake
                        // are restored.
                        BoxCollider treeBoxCollider = tree.GetComponent<BoxCollider>();

                        if (treeBoxCollider != null)
                        {
                            boxCollider.size = treeBoxCollider.size;
                            boxCollider.center = treeBoxCollider.center;
                        }
                        else
                        {
                            boxCollider.size = colliderSize;
                            boxCollider.center = colliderCenter;
                        }
                    }
                }

                if (fruit != null)
                {
                    fruit.SetActive(value == FacilityState.Complete);
                    if (value == FacilityState.Complete)
                    {
                        BoxCollider fruitBoxCollider = fruit.GetComponent<BoxCollider>();

                        if (fruitBoxCollider != null)
                        {
                            boxCollider.size = fruitBoxCollider.size;
                            boxCollider.center = fruitBoxCollider.center;
                        }
                        else
                        {
                            boxCollider.size = colliderSize;
                            boxCollider.center = colliderCenter;
                        }

                        Animator anim = fruit.GetComponent<Animator>();

                        if (null != anim)
                        {
                            anim.Play(Ripen);
                        }

                        // Dynamically batched types are reset to their normal color. Otherwise the
                        // color component rescans renderers, since the fruit child has just been
                        // activated.
                        if (BatchObjectManager.Instance.IsDynamicBatchType(Data.Type))
                        {
                            ChangeNormalColor();
                        }
                        else if (null != color)
                        {
                            color.FindRenderers();
                        }

                        // Matches the number of visible fruit objects to the produced items.
                        SetFruits();

                    }
                }

                if (destroy != null)
                {
                    destroy.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows one fruit object per entry in Model.Producing, and only for the owner in the
        /// Complete state. With five fruit objects and three producing entries, indices 0 to 2
        /// become active and 3 and 4 are hidden. A missing FruitTreeSlot or an empty fruit list
        /// leaves the visuals untouched.
        /// </summary>
        private void SetFruits()
        {
            if (User.Instance.IsVisiting)
            {
                return;
            }

            if (State != FacilityState.Complete)
            {
                return;
            }

            FruitTreeSlot fruitSlot = fruit.GetComponent<FruitTreeSlot>();

            if (fruitSlot == null)
            {
                return;
            }

            List<GameObject> fruits = fruitSlot.Fruits;

            if (fruits == null || fruits.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < fruits.Count; i++)
            {
                fruits[i].SetActive(i < Model.Producing.Count);
            }
        }

        /// <summary>
        /// Makes sure a BoxCollider exists before reading its defaults, then finds children by
        /// exact name; children with other names are ignored. The fruit and destroy children start
        /// hidden until the State setter decides what to show.
        /// </summary>
        private void Awake()
        {
            int childCount = transform.childCount;

            boxCollider = GetComponent<BoxCollider>();

            if (boxCollider == null)
            {
                boxCollider = gameObject.AddComponent<BoxCollider>();
            }

            colliderSize = boxCollider.size;
            colliderCenter = boxCollider.center;

            for (int i = 0; i < childCount; i++)
            {
                Transform child = transform.GetChild(i);

                if (child.name.Equals("tree"))
                {
                    tree = child.gameObject;
                }
                else if (child.name.Equals("fruit"))
                {
                    fruit = child.gameObject;
                    fruit.SetActive(false);
                }
                else if (child.name.Equals("destroy"))
                {
                    destroy = child.gameObject;
                    destroy.SetActive(false);
                }
            }
        }

        private void Start()
        {
            SetInfo();
        }

        /// <summary>
        /// Rebuilds the tree's runtime state from the model. It is called from Start and can be
        /// called again, so it clears isReviving and stops any running Producing coroutine before
        /// restarting it. The owner gets the indicator and a live timer. A visitor gets a one-time
        /// state computed from elapsed time and no timer.
        /// </summary>
        public void SetInfo()
        {
            isReviving = false;

            // At maximum level the tree shows as Disabled, and Producing then exits early.
            if (Model.Level >= Model.GetFruitTreeMaxLevel())
            {
                State = FacilityState.Disabled;
            }

            StopCoroutine(CoroutineProducing);

            List<UserHelpRequestInfo> helpRequestInfos = null;

            if (User.Instance.IsVisiting)
            {
                ItemData itemData;
                // Example: ProductionTime 3600 with 1000 elapsed gives remains 2600, so
                // InProgress; at 3600 or more elapsed, remains is zero or less and the state is
                // Complete.
                if (Model.Producing.Count > 0 && ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData))
                {
                    long now = Timer.GetTimestamp();
                    int elapsed = (int)(now - Model.ProducingAt);
                    int remains = itemData.ProductionTime - elapsed;

                    State = remains <= 0 ? FacilityState.Complete : FacilityState.InProgress;
                }

                helpRequestInfos = User.Instance.VisitingUserReceivedHelpRequest;

                // Visibility is also set directly here, because the setter above runs only when
                // something is producing.
                if (fruit != null)
                {
                    fruit.SetActive(State == FacilityState.Complete);
                }

                if (tree != null)
                {
                    tree.SetActive(State != FacilityState.Complete);
                }
            }
            else
            {
                SetIndicator();
                StartCoroutine(CoroutineProducing);

                helpRequestInfos = User.Instance.ReceivedHelpRequests;
            }

            // An empty UserId means nobody has answered the Infection request yet. The helpObject
            // check keeps the effect from being created twice.
            if (helpObject == null && helpRequestInfos != null && helpRequestInfos.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId && string.IsNullOrEmpty(x.UserId)) != null)
            {
                SetHelpMelvator();
            }
        }

        /// <summary>
        /// Creates a HelpRequestIndicator only for the owner. It also needs an Infection request
        /// for this object that a helper has answered (its UserId set), a non-empty Model.HelperUid
        /// and a tree at maximum level. An existing Indicator is kept.
        /// </summary>
        public void SetIndicator()
        {
            User user = User.Instance;

            if (user.IsVisiting)
                return;

            if (user.ReceivedHelpRequests == null)
                return;

            // Get help request info associated with this.
            UserHelpRequestInfo helpRequestInfo = user.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);

            if (helpRequestInfo == null)
                return;

            if (string.IsNullOrEmpty(helpRequestInfo.UserId))
                return;

            if (string.IsNullOrEmpty(Model.HelperUid))
                return;

            if (Model.Level < Model.GetFruitTreeMaxLevel())
                return;

            if (null == Indicator)
            {
                Indicator = HelpRequestIndicator.Create(this, ObjectId);
            }
        }

        /// <summary>
        /// Taps are ignored while a purchase is waiting for the server. In edit mode only the base
        /// handling runs. Otherwise the tap sound plays first, and objects missing from the user's
        /// facilities, or taps the tutorial blocks, stop before base.OnClick.
        /// </summary>
        private void OnClick()
        {
            if (waitServerBuy)
            {
                return;
            }

            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                base.OnClick();
                return;
            }

            PlaySoundFruitTree();

            if (!Farm.Instance.user.Facility.ContainsKey (ObjectId))
                return;
            
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
                return;

            base.OnClick();

            // A visitor's only action is to answer an unclaimed Infection request for this tree,
            // which starts Revive.
            if (User.Instance.IsVisiting)
            {
                if (User.Instance.VisitingUserReceivedHelpRequest != null)
                {
                    UserHelpRequestInfo info = User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                    if (info != null && string.IsNullOrEmpty(info.UserId))
                    {
                        StartCoroutine(Revive());
                    }
                }
                return;
            }

            if (IsFloating)
            {
                // if still floating, proceed to just land without showing any menu
                return;
            }

            // Once a helper has claimed the request, the owner's taps on this tree do nothing.
            if (Model.Level >= Model.GetFruitTreeMaxLevel() && User.Instance.ReceivedHelpRequests != null)
            {
                UserHelpRequestInfo info = User.Instance.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                if (info != null)
                {
                    if (!string.IsNullOrEmpty(info.UserId))
                    {
                        // skip all clickability when this tree is already got help
                        return;
                    }
                }
            }

            // Ripe or maximum-level trees open the item menu; growing trees show the progress bar.
            switch (State)
            {
                case FacilityState.Complete:
                case FacilityState.Disabled:
                    ShowMenu();
                    break;
                default:
                    ShowProgress();
                    break;
            }
        }

        /// <summary>
        /// Owner-side revival after a friend has helped. The local Infection request is removed
        /// before FruitTreeReviveAction is sent and is not restored if the call fails. On success
        /// the model is reloaded and UpgradeFacility refreshes the object. The callback may be
        /// null; it receives true on success and false on failure.
        /// </summary>
        public IEnumerator ReviveHelpedTree(System.Action<bool> callback)
        {
            if (User.Instance.ReceivedHelpRequests != null)
            {
                UserHelpRequestInfo info = User.Instance.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                if(info != null)
                {
                    User.Instance.ReceivedHelpRequests.Remove(info);
                }
            }
            
            ActionHelper<ResponseBase> loader = new ActionHelper<ResponseBase>(new FruitTreeReviveAction(User.Instance.Context, ObjectId) { GameObject = gameObject });

            yield return loader.StartCoroutine
                (
                    delegate (ResponseBase response)
                    {

                        Model = User.Instance.Facility[ObjectId];
                        Farm.Instance.UpgradeFacility(ObjectId);
                        if (callback != null)
                        {
                            callback(true);
                        }

                        return true;
                    },
                    delegate (ResponseBase response)
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                        return false;
                    }
                );
        }

        /// <summary>
        /// Visitor-side help for a friend's tree that has an open Infection request. It runs only
        /// for a Disabled tree at maximum level with HelpReceived of zero. It removes the help
        /// effect and shows the WaitNetwork state while FruitTreeHelpAction is in flight.
        /// </summary>
        private IEnumerator Revive()
        {
            if (isReviving)
            {
                yield break;
            }

            isReviving = true;

            // isReviving is reset before this early exit so that a later tap can try again.
            if (State != FacilityState.Disabled || Model.Level < Model.GetFruitTreeMaxLevel() || Model.HelpReceived > 0)
            {
                isReviving = false;
                yield break;
            }

            if (null != helpObject)
            {
                Destroy(helpObject);
            }

            string friendUserId = User.Instance.CurrentFarmUser.UserId;

            ActionHelper<ResponseFruitTreeHelp> helper = new ActionHelper<ResponseFruitTreeHelp>(new FruitTreeHelpAction(User.Instance.Context, friendUserId, ObjectId) { GameObject = gameObject });

            State = FacilityState.WaitNetwork;

            yield return helper.StartCoroutine
                (
                    delegate (ResponseFruitTreeHelp response)
                    {
                        // 타겟 유저에게 선물 받은 코인 List
                        if (response.GiftCoinList != null)
                        {
                            User.Instance.GiftCoinList = response.GiftCoinList;
                        }
                        
                        //friend help request list에 들어있는 request를 완료 상태로 변환시킴.
                        UserHelpRequestInfo info = User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                        if (info != null)
                        {
                            // Writing the visitor's own id into UserId marks the request as
                            // answered. OnClick and SetInfo use this field to tell claimed
                            // requests from open ones.
                            info.UserId = User.Instance.UserId;
                        }

                        User.Instance.RefreshHelpState(friendUserId);

                        // Unity's overloaded equality makes this true once the object has been
                        // destroyed. The shared user-state updates above still happen, but the
                        // scene work below is skipped.
                        if (this == null || gameObject == null)
                        {
                            return true;
                        }

                        User.Instance.EventEarnCurrency(gameObject, "10900000", 1, true);

                        FarmUI.Instance.friendState.CheckBtnHelpTreeAvailable();
                        // Lowers the level by one and restarts ProducingAt from now, taking the
                        // tree back below maximum level before UpgradeFacility refreshes it.
                        Model.Level -= 1;
                        Model.ProducingAt = Timer.GetTimestamp();
                        Farm.Instance.UpgradeFacility(ObjectId);

                        return true;
                    },
                    delegate (ResponseFruitTreeHelp response)
                    {
                        // On failure the request is removed from the visited user's list instead
                        // of being marked, and the tree goes back to Disabled.
                        UserHelpRequestInfo info = User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                        if (info != null)
                        {
                            User.Instance.VisitingUserReceivedHelpRequest.Remove(info);
                        }

                        User.Instance.RefreshHelpState(friendUserId);

                        if (this == null || gameObject == null)
                        {
                            return true;
                        }

                        FarmUI.Instance.friendState.CheckBtnHelpTreeAvailable();

                        State = FacilityState.Disabled;

                        // The owner's tree no longer exists, so after the alert this object is
                        // hidden.
                        if (response.Result == ResultType.NotExistsModel)
                        {
                            AlertUI alertUi = UIManager.Instance.Open<AlertUI>();
                            if (alertUi != null)
                            {
                                alertUi.Show(L.Get("Msg.TreeDestroyed", true));
                            }
                            gameObject.SetActive(false);
                            return true;
                        }
                        else if (response.Result == ResultType.AlreadyHelped)
                        {
                            // AlreadyHelped applies the same local level and timer change as the
                            // success path, then shows the result message.
                            Model.Level -= 1;
                            Model.ProducingAt = Timer.GetTimestamp();
                            Farm.Instance.UpgradeFacility(ObjectId);

                            AlertUI alertUi = UIManager.Instance.Open<AlertUI>();
                            if (alertUi != null)
                            {
                                // The message key is built from the enum name, for example
                                // ResultType.AlreadyHelped.
                                alertUi.Show(L.Get(string.Format("ResultType.{0}", response.Result), true));
                            }
                            return true;
                        }

                        return false;
                    }
                );

            // Cleared only after the helper coroutine has returned, whichever handler ran.
            isReviving = false;
        }

        /// <summary>
        /// Handles an item dropped from the floating menu; visitors get nothing. At maximum level
        /// the menu must target this ObjectId. The help-request item posts a request when no help
        /// effect is showing and no help has been received, and the single item in Data.StrParams
        /// removes the tree. Below maximum the menu must target DataId, and the basket gathers a
        /// Complete tree.
        /// </summary>
        private void OnMenuDragOver(string itemId)
        {
            if(!Farm.Instance.user.Facility.ContainsKey(ObjectId))
                return;
            
            FloatingMenu menu = FloatingUI.Instance.menu;

            if (User.Instance.IsVisiting)
            {
                return;
            }
            else if (Model.Level >= Model.GetFruitTreeMaxLevel())
            {
                if (!menu.IsTarget(ObjectId))
                    return;
                
                if (itemId == Define.TreeHelpRequestId)
                {
                    if (null == helpObject || !helpObject.activeSelf)
                    {
                        if (Model.HelpReceived == 0)
                        {
                            StartCoroutine(RequestHelp());
                            return;
                        }
                    }
                }

                // Removal costs one of the item. If the user lacks it, the buy dialog gets Destroy
                // as its follow-up, so a completed purchase continues straight into removal.
                if (Data.StrParams != null && Data.StrParams.Count == 1 && Data.StrParams[0] == itemId)
                {
                    if (!User.Instance.CheckSpendItem(itemId, 1))
                    {
                        BuyResourceUI buyNow = UIManager.Instance.Open<BuyResourceUI>();
                        if (buyNow != null)
                        {
                            // Destroy here is the private string overload that starts DestroyTree,
                            // not UnityEngine.Object.Destroy.
                            buyNow.SetInfo(null, Destroy);
                            buyNow.Show(itemId, 1, "FruitTree.Remove");
                        }
                        return;
                    }
                    Destroy(null);
                }

            }
            else
            {
                if (itemId == basketId)
                {
                    if (!menu.IsTarget(DataId))
                        return;
                    
                    if (State == FacilityState.Complete)
                    {
                        Gather();
                    }
                }
            }
        }

        /// <summary>
        /// Drops a floating tree at floatingCol and floatingRow. For an owned tree, a valid spot
        /// starts LandAsync and returns true; an invalid spot snaps it back to Col, Row and the
        /// previous rotation. For an unowned tree, a valid spot starts the purchase with
        /// ContinueBuy and CancelBuy, and an invalid spot destroys the preview. Both unowned cases
        /// return false.
        /// </summary>
        public override bool Land()
        {
            if (!IsFloating)
            {
                return false;
            }

            IsPressed = false;
            IsFloating = false;
            IsDragging = false;

            bool landed = false;

            ChangeNormalColor();
            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);

            FloatingUI.Instance.building.Hide();

            // The grid stays visible while marking mode is on.
            if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
                Farm.Instance.HideGrid();
            
            if (HasOwnerShip)
            {
                if (User.Instance.IsLandable(floatingCol, floatingRow, ColSize, RowSize, ObjectId, Data))
                {
                    StartCoroutine(LandAsync());
                    landed = true;
                }
                else
                {
                    floatingCol = Col;
                    floatingRow = Row;
                    IsRotate = prevRotate;

                    // The position is recomputed from the committed cell so that the tree snaps
                    // back visually.
                    transform.position = Coordinate.CalcStructPosition(Col, Row, ColSize, RowSize);
                }
            }
            else
            {
                if (User.Instance.IsLandable(floatingCol, floatingRow, ColSize, RowSize, ObjectId, Data))
                {
                    Melvator.Util.CommonHelper.TryBuyFacility(DataId, ContinueBuy, CancelBuy);
                }
                else
                {
                    // The argument is a GameObject, so this resolves to Unity's Object.Destroy.
                    Destroy(gameObject);
                    FarmUI.Instance.bottom.SlideUp();
                }
            }

            return landed;
        }

        bool IsPlantable(SalesInformationData data)
        {
            return true;
        }

        /// <summary>
        /// Called by TryBuyFacility once the purchase is confirmed.
        /// </summary>
        public void ContinueBuy(string dataId)
        {
            StartCoroutine(FruitTreeBuyAsync());
        }
        /// <summary>
        /// Purchase cancelled: the placement preview object is destroyed.
        /// </summary>
        public void CancelBuy(string dataId)
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Sends FacilityLandAction. On success it moves the terrain entry from the old cell to the
        /// new one and regroups trees. prevCol and prevRow are captured first because SetColRow
        /// overwrites Col and Row. isLanded2 records whether the terrain already held this object,
        /// which selects the edit mode's move or add notification.
        /// </summary>
        private IEnumerator LandAsync()
        {
            const bool isLanded = true;
            int prevCol = Col;
            int prevRow = Row;
            bool isLanded2 = Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId) == isLanded;

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new FacilityLandAction(User.Instance.Context, ObjectId, DataId, IsRotate, floatingCol, floatingRow) { GameObject = gameObject });

            yield return helper.StartCoroutine
            (
                delegate (ResponseBase response)
                {

                    Model = User.Instance.Facility[ObjectId];

                    Farm.Instance.Terrain.RemoveFacility(ObjectId, prevCol, prevRow);
                    SetColRow(floatingCol, floatingRow);

                    Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);

                    // An existing group is rebuilt with ReMakeGroup; a tree without a group goes
                    // through MakeGroup.
                    if(TreeGroup != null)
                    {
                        TreeGroupMgr.ReMakeGroup(TreeGroup);
                    }
                    else
                    {
                        TreeGroupMgr.MakeGroup(this);
                    }

                    SoundManager.Instance.PlaySound("situate_object.ogg", SoundType.E_EFFECT_TYPE);

                    EditModeMgr modeMgr = Farm.Instance.EditModeMgr;

                    if (modeMgr.IsOnEditMode())
                    {
                        if (isLanded2 == true)
                        {
                            modeMgr.OnMoveFacility(this);
                        }
                        else
                        {
                            modeMgr.OnAddFacility(this);
                        }
                    }

                    return true;

                }
            );

        }

        /// <summary>
        /// Buys a newly placed tree. waitServerBuy blocks taps and the instant-complete hook until
        /// the server answers. The ServerCallback clears the flag only for a non-error response
        /// and, if a progress bar is open, wires instant completion. On failure the farm
        /// reconnects.
        /// </summary>
        private IEnumerator FruitTreeBuyAsync()
        {
            Tutorial.Tutorial.Instance.CheckFruitTreeTutorial();
            
            waitServerBuy = true;
            ActionHelper<ResponseFacility> helper = new ActionHelper<ResponseFacility>(new FruitTreeBuyAction(User.Instance.Context, DataId, IsRotate, floatingCol, floatingRow) { GameObject = gameObject });
            helper.ServerCallback = response =>
            {
                if (response.IsError())
                {
                    return;
                }
                waitServerBuy = false;

                if (HasFloatingUI)
                {
                    FloatingProgress progress = FloatingUI.Instance.progress;
            
                    progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
                }
                
            };
            yield return helper.StartCoroutine
                (
                    delegate (ResponseFacility response)
                    {
                        SetColRow(floatingCol, floatingRow);
                        
                        // The server's objectId is assigned before the Model lookup because
                        // User.Instance.Facility is keyed by it.
                        ObjectId = response.objectId;
                        HasOwnerShip = true;
                        
                        Model = User.Instance.Facility[ObjectId];

                        Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);

                        StartCoroutine(CoroutineProducing);
                        FarmUI.Instance.bottom.SlideUp();
                        TreeGroupMgr.MakeGroup(this);

                        EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;

                        // Edit mode is told about the new facility only when its data is not a
                        // floor type.
                        if (editModeMgr.IsOnEditMode() &&
                            !EditModeBase.IsFloorType(Data))
                        {
                            editModeMgr.OnAddFacility(this);
                        }

                        return true;
                    },
                    delegate (ResponseFacility response)
                    {
                        Farm.Instance.Reconnect();
                        return false;
                    }
                );

        }

        /// <summary>
        /// Chooses the menu's target and items. A visitor at maximum level gets DataId as the only
        /// item. An owner at maximum level targets ObjectId and gets the removal item, plus the
        /// help-request item when the request list exists, no help was received and no Infection
        /// request is pending. Below maximum the target is DataId and the item is the basket,
        /// matching the IsTarget checks in OnMenuDragOver.
        /// </summary>
        private void ShowMenu()
        {
            FloatingMenu menu = FloatingUI.Instance.menu;

            List<string> enableItems = new List<string>();

            string targetId = DataId;

            if (User.Instance.IsVisiting)
            {
                if (Model.Level >= Model.GetFruitTreeMaxLevel())
                {
                    enableItems.Add(DataId);
                }

            }
            else
            {
                if (Model.Level >= Model.GetFruitTreeMaxLevel())
                {
                    targetId = ObjectId;

                    if (Data.StrParams != null && Data.StrParams.Count == 1)
                    {
                        enableItems.Add(Data.StrParams[0]);
                    }

                    if (Model.HelpReceived == 0 && User.Instance.ReceivedHelpRequests != null)
                    {
                        UserHelpRequestInfo info = User.Instance.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                        if (info == null)
                        {
                            enableItems.Add(Define.TreeHelpRequestId);
                        }
                    }
                }
                else
                {
                    targetId = DataId;

                    enableItems.Add(basketId);
                }
            }

            // A position marker prefab is instantiated at the tree's position each time the menu
            // opens.
            GameObject posPrefab = Assets.Load<GameObject>("facility/Field/fruittreepos.prefab");
            if (null != posPrefab)
            {
                posPrefab = UnityEngine.Object.Instantiate(posPrefab) as GameObject;
                posPrefab.gameObject.transform.position = gameObject.transform.position;
            }

            menu.Show(this, targetId, enableItems);
        }

        /// <summary>
        /// Opens the progress bar for the first producing item and sets HasFloatingUI, which the
        /// Producing loop checks every frame to update the bar. Nothing happens when nothing is
        /// producing or the item id is unknown. Instant completion is hooked here only when no
        /// purchase is pending; otherwise the buy callback hooks it.
        /// </summary>
        public void ShowProgress()
        {
            ItemData itemData;

            if(Model.Producing == null ||
                Model.Producing.Count == 0 ||
                !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData)){
                return;
            }
            
            HasFloatingUI = true;
            FloatingProgress progress = FloatingUI.Instance.progress;

            progress.Show(gameObject, L.Item(Model.Producing[0]));
            progress.SetInterruptCallback(StopProgress);

            if (!waitServerBuy)
            {
                progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
            }
        }

        private void OnInstantComplete()
        {
            StartCoroutine(OnInstantCompleteAsync());
        }

        /// <summary>
        /// Finishes production early for cash. The price is Calculator.TimeToCashValue of the
        /// remaining time. When double-click confirmation is on, the first press only shows a
        /// warning and sets IsCashUsageAlerted, so a second press pays. The later paths reset the
        /// flag.
        /// </summary>
        private IEnumerator OnInstantCompleteAsync()
        {
            ItemData itemData;

            if(Model.Producing == null ||
                Model.Producing.Count <= 0 ||
                !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData)){
                
                yield break;
            }

            long now = Timer.GetTimestamp();
            int elapsed = (int) (now - Model.ProducingAt);
            
            int remains = itemData.ProductionTime - elapsed;
            int cash = Calculator.TimeToCashValue(remains);

            if (cash > 0 && GameSettings.IsDoubleClickToUseCash && !FarmUI.Instance.IsCashUsageAlerted)
            {
                FloatingMessage.Create(L.Get("BuyAlert", true), FloatingUI.Instance.progress.btnComplete.gameObject);                
                FarmUI.Instance.IsCashUsageAlerted = true;
                yield break;
            }

            if (!User.Instance.CheckCurrency("10200000", cash))
            {
                CashShopUI.OpenCashShop(null, "fruit_tree_instant_complete");
                FarmUI.Instance.IsCashUsageAlerted = false;
                yield break;
            }

            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
                HasFloatingUI = false;
            }

            // The remaining time is sent with the request; on success the server's model replaces
            // the local one.
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new LivestockInstanceCompleteAction(User.Instance.Context, ObjectId, remains) { GameObject = gameObject });
            
            yield return helper.StartCoroutine
            (
                delegate (ResponseBase response)
                {

                    FarmUI.Instance.IsCashUsageAlerted = false;

                    Model = User.Instance.Facility[ObjectId];

                    return true;
                },
                delegate (ResponseBase response)
                {

                    FarmUI.Instance.IsCashUsageAlerted = false;

                    return false;
                }
            );
        }

        /// <summary>
        /// Interrupt callback for the progress bar. It does nothing when no bar is open for this
        /// tree.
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

        /// <summary>
        /// Per-frame production timer. It exits if nothing is producing or the tree is Disabled,
        /// and it waits while a network action holds WaitNetwork. Each frame it computes remains =
        /// ProductionTime - (now - ProducingAt). Example: ProductionTime 600 and elapsed 150 give
        /// remains 450 and a bar value of 1 - 450/600 = 0.25.
        /// </summary>
        private IEnumerator Producing()
        {
            ItemData itemData;

            if(Model.Producing.Count == 0 ||
                !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData)){
                
                yield break;
            }
            
            if (State == FacilityState.Disabled)
            {
                yield break;
            }

            while (State == FacilityState.WaitNetwork)
            {
                yield return null;
            }

            State = FacilityState.InProgress;

            while (true)
            {
                long now = Timer.GetTimestamp();
                int elapsed = (int) (now - Model.ProducingAt);
                int remains = itemData.ProductionTime - elapsed;

                if (HasFloatingUI)
                {
                    FloatingProgress progress = FloatingUI.Instance.progress;

                    progress.Value = 1f - (float) remains / (float) itemData.ProductionTime;
                    progress.Time = remains;
                }

                // At zero or below, the tree turns Complete and regroups once, and the coroutine
                // ends.
                if (remains <= 0)
                {
                    ProduceComplete();
                    TreeGroupMgr.MakeGroup(this);
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Hides any progress bar and switches the visuals to the ripe fruit.
        /// </summary>
        private void ProduceComplete()
        {
            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
            }

            HasFloatingUI = false;

            State = FacilityState.Complete;
        }

        /// <summary>
        /// Harvests a Complete tree through FruitTreeGatherAction. The level before the call is
        /// kept so the success handler can tell whether the server advanced the tree. A higher
        /// level sets InProgress, or Disabled at maximum, and restarts production through OnGather.
        /// SetFruits runs in both cases to match the fruit objects to the new model.
        /// </summary>
        private void Gather()
        {
            if (State != FacilityState.Complete)
                return;

            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
            }

            FacilityModel model = User.Instance.Facility[ObjectId];
            int prevLevel = model.Level;

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new FruitTreeGatherAction(User.Instance.Context, ObjectId, DataId) { GameObject = gameObject });
            helper.StartCoroutine
            (
                delegate (ResponseBase response)
                {
                    Model = User.Instance.Facility[ObjectId];

                    if (Model.Level > prevLevel)
                    {
                        State = FacilityState.InProgress;

                        if (Model.Level >= Model.GetFruitTreeMaxLevel())
                        {
                            State = FacilityState.Disabled;
                        }

                        OnGather();
                    }

                    SetFruits();

                    return true;
                }
            );
        }

        /// <summary>
        /// After UpgradeFacility, the facility registered in the terrain under this ObjectId is
        /// looked up again and its model taken. Production is started on that instance unless its
        /// level exceeds the maximum.
        /// </summary>
        private void OnGather()
        {
            Farm.Instance.UpgradeFacility(ObjectId);

            Facility facility = Farm.Instance.Terrain.Facilities[ObjectId];

            Model = facility.Model;
            int maxLevel = Model.GetFruitTreeMaxLevel();
            if (maxLevel < Model.Level)
            {
                return;
            }
            facility.StartCoroutine(CoroutineProducing);
        }

        /// <summary>
        /// Closes the floating UI, sends FriendHelpRequestAction and, on success, shows the help
        /// effect if none exists yet.
        /// </summary>
        private IEnumerator RequestHelp()
        {
            FloatingUI.Instance.HideAll();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new FriendHelpRequestAction(User.Instance.Context, ObjectId) { GameObject = gameObject });

            yield return helper.StartCoroutine
                (
                    delegate (ResponseBase response)
                    {
                        if (helpObject == null)
                        {
                            SetHelpMelvator();
                        }

                        return true;
                    }
                );
        }

        /// <summary>
        /// Spawns the help effect as a child of this tree under the same conditions Revive checks:
        /// Disabled, at maximum level, no help received. It is placed 0.138 above the destroy
        /// child's local position, or above the origin when there is no destroy child.
        /// RepositionHelpObject then mirrors it, and this object's WorldHitPriority value is set to
        /// 30.
        /// </summary>
        private void SetHelpMelvator()
        {
            if (State != FacilityState.Disabled || Model.Level < Model.GetFruitTreeMaxLevel() || Model.HelpReceived > 0)
            {
                return;
            }

            Melvator.Effect.Effect helpMelvator = Melvator.Effect.Effect.Create("HelpMelvator.prefab", transform.position);
            if (null == helpMelvator)
            {
                return;
            }

            helpMelvator.transform.parent = transform;
            helpObject = helpMelvator.gameObject;

            if (destroy != null)
            {
                Transform obj = destroy.gameObject.transform;
                Vector3 pos = new Vector3(obj.localPosition.x, obj.localPosition.y + 0.138f, obj.localPosition.z);
                helpMelvator.transform.localPosition = pos;
            }
            else
            {
                helpMelvator.transform.localPosition = new Vector3(0, 0.138f, 0f);
            }

            RepositionHelpObject();

            WorldHitPriority priority = gameObject.GetComponent<WorldHitPriority>();
            if (priority != null)
            {
                priority.value = 30;
            }
        }

        /// <summary>
        /// Mirrors the effect on X when the tree is rotated (scale x of -1, otherwise 1) and sets a
        /// fixed 40-degree Y rotation. It returns early when there is no effect.
        /// </summary>
        public void RepositionHelpObject()
        {
            if (helpObject == null)
            {
                return;
            }

            Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
            scale.x = IsRotate ? (-1) : (1);
            helpObject.transform.localScale = scale;
            helpObject.transform.localEulerAngles = new Vector3(0f, 40f, 0f);
        }

        /// <summary>
        /// The signature fits the buy dialog's callback; the item id is not used.
        /// </summary>
        private void Destroy(string itemId)
        {
            StartCoroutine(DestroyTree());
        }

        /// <summary>
        /// Removes the help effect, closes the floating UI and sends FruitTreeDestroyAction. On
        /// success the group reference is saved before this tree is detached from it, so
        /// DestroyTreeAnimation can still rebuild that group, and this tree's Infection request is
        /// dropped. A NotEnoughItem failure shows an alert.
        /// </summary>
        private IEnumerator DestroyTree()
        {
            if (null != helpObject)
            {
                Destroy(helpObject);
            }

            FloatingUI.Instance.HideAll();

            FruitTreeDestroyAction action = new FruitTreeDestroyAction(User.Instance.Context, ObjectId, DataId);
            action.GameObject = gameObject;
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);
            yield return helper.StartCoroutine
                (
                    delegate (ResponseBase response)
                    {
                        TreeGroup tree = TreeGroup;
                        if (TreeGroup != null)
                        {
                            TreeGroup.ChangeMemberComponent (this, null);
                        }

                        StartCoroutine(DestroyTreeAnimation(response.EarnedLevel, tree));

                        User user = User.Instance;

                        if(user.ReceivedHelpRequests != null)
                        {
                            UserHelpRequestInfo info = user.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Infection && x.HelpParamValue == ObjectId);
                            if(info != null)
                            {
                                user.ReceivedHelpRequests.Remove(info);
                            }
                        }

                        return true;
                    },
                    delegate (ResponseBase response)
                    {
                        if (helper.Response.Result == ResultType.NotEnoughItem)
                        {
                            AlertUI alertUi = UIManager.Instance.Open<AlertUI>();
                            if (alertUi != null)
                            {
                                alertUi.Show(L.Get("ResultType.NotEnoughItem", true));
                            }
                            return true;
                        }

                        return false;
                    }
                );
        }

        /// <summary>
        /// Shows the destroy child in place of the tree for 4.5 seconds. It then removes the tree
        /// from the terrain, rebuilds its former group, destroys this object and calls
        /// RemoveFacilityObject. Experience is awarded only when Data.IntParams has an entry, using
        /// the level earned from the server response.
        /// </summary>
        private IEnumerator DestroyTreeAnimation(int earnedLevel, TreeGroup treegroup)
        {
            if (tree != null)
            {
                tree.SetActive(false);
            }

            if (destroy != null)
            {
                destroy.SetActive(true);
            }

            yield return new WaitForSeconds(4.5f);

            FloatingUI.Instance.HideAll();

            Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);

            if (treegroup != null)
            {
                TreeGroupMgr.ReMakeGroup (treegroup);
            }
            
            // Object.Destroy takes effect at the end of the frame, so the calls below still run on
            // this object.
            UnityEngine.Object.Destroy(gameObject);
            Farm.Instance.RemoveFacilityObject(Model, Data);

            if (Data.IntParams.Count > 0)
            {
                User.Instance.EventEarnExp(gameObject, Data.IntParams[0], earnedLevel);
            }
        }

        #region EventSound
        /// <summary>
        /// Picks the tap sound by facility type. Any other type passes a null name to PlaySound.
        /// </summary>
        private void PlaySoundFruitTree()
        {
            string sound = null;

            if (Data.Type == FacilityType.FruitTree)
            {
                sound = "se116_tap_grape.ogg";
            }
            else if (Data.Type == FacilityType.FruitBush)
            {
                sound = "se117_tap_strawberry.ogg";
            }

            SoundManager.Instance.PlaySound(sound, SoundType.E_EFFECT_TYPE);
        }
        #endregion
    }
}
