/*
 * Drives a placed decoration on the farm. A placeholder instance loads its prefab and replaces
 * itself with the real facility. A loaded instance scans its child transforms for use slots that
 * farm melvators occupy and for walk points it marks on the terrain tiles. SetInfo runs once after
 * that scan: it sets up pending happy seconds indicators and starts the butterfly loop for
 * flowers. Clicks go to edit mode, a visitor's happy seconds touch, collecting a pending gift, or
 * the info panel. Touches update local state before the server answers and roll back on failure,
 * and landing is refused once per-category placement counts reach configured limits.
 */
namespace Melvator.Farm
{
    using Melvator;
    using Melvator.Action;
    using Melvator.Data;
    using Melvator.Effect;
    using Melvator.Farm;
    using Melvator.GameAction.HappySeconds;
    using Melvator.GameEvent;
    using Melvator.Helper;
    using Melvator.Response;
    using Melvator.Sound;
    using Melvator.Struct;
    using Melvator.UI.FloatingUI;
    using Melvator.UI.Screen;
    using Melvator.Util;
    using Melvator.UnityUtils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Melvator.Farm.Unit;
    using Melvator.Types;
    using UnityEngine;

    /// <summary>
    /// Deco adds use slots, walk-tile marking, butterflies, happy seconds handling and placement
    /// limits to Facility.
    /// </summary>
    public class Deco : Facility
    {
        /// <summary>
        /// Use-slot prefix picked in Start from the first DecoUseType that some child name starts
        /// with; it becomes None when no child matches it.
        /// </summary>
        public DecoUseType decoType;
        /// <summary>
        /// Looping happy seconds effect on this deco. While it is set, HappySecondsTouchAsync
        /// refuses another touch.
        /// </summary>
        private Effect effect;
        /// <summary>
        /// Butterfly effect currently shown by this deco; it is also listed in the shared
        /// StaticObjects butterflyList.
        /// </summary>
        private Effect butterfly;
        /// <summary>
        /// Key passed to Farm.AddFacilityObject when the placeholder swaps in the loaded facility.
        /// </summary>
        public string ResourceName;
        /// <summary>
        /// Child transforms a melvator goes to when using the deco. Index i pairs with index i of
        /// qltons.
        /// </summary>
        private List<Transform> useObjects = new List<Transform>();
        /// <summary>
        /// Occupant of each use slot, with null meaning free. It is filled with one null per use
        /// object, so it always has the same length as useObjects.
        /// </summary>
        private List<FarmMelvator> qltons = new List<FarmMelvator>();
        /// <summary>
        /// Children whose names contain "Walk". MarkWorld marks the tile under each one.
        /// </summary>
        private List<Transform> roads = new List<Transform>();
        private const string Walk = "Walk";

        /// <summary>
        /// True when no slot is free. With no use slots the list is empty, IndexOf(null) is -1, and
        /// the deco therefore reads as full.
        /// </summary>
        public bool IsFull
        {
            get
            {
                return (this.qltons.IndexOf(null) < 0);
            }
        }

        public bool Loaded { get; set; }
        /// <summary>
        /// Runs in one of two modes. Unloaded, it fetches the prefab and destroys this placeholder.
        /// Loaded, it classifies the children and then calls SetInfo one frame later.
        /// </summary>
        private IEnumerator Start()
        {
            if (!this.Loaded)
            {
                // The path is "deco/" plus DataId, then "_" plus PrefabIdx when landmark data
                // exists for the model, then ".prefab". For example, DataId 1234 with PrefabIdx 2
                // gives deco/1234_2.prefab.
                System.Text.StringBuilder builder = new System.Text.StringBuilder("deco/");
                builder.Append(base.DataId);
                if (User.Instance.TryGetLandmarkData(this.Model, out var landmarkData))
                {
                    builder.AppendFormat("_{0}", landmarkData.PrefabIdx);
                }
                builder.Append(".prefab");

                // Polls each frame until no LoadFromCacheOrDownload is in progress, then starts
                // this load.
                while(AssetLoader.Instance.LoadFromCacheOrDownloadCount >= 1)
                {
                    yield return null;
                }

                Assets.LoadAsync<GameObject>(builder.ToString(), delegate(GameObject prefab)
                {
                    // A missing prefab leaves nothing to show, so the placeholder removes itself.
                    if (null == prefab)
                    {
                        GameObject.Destroy(base.gameObject);
                    }
                    else
                    {
                        // Builds the real facility for the same ObjectId and Model.
                        Facility item = Farm.Instance.CreateFacility(base.ObjectId, base.Model);
                        // If this placeholder is the floor being dragged in floor edit mode, its
                        // selection marks are cleared and floor mode switches to the new facility,
                        // so the placeholder's destruction does not leave the edit state pointing
                        // at it.
                        if (base.Data.DecoType == DecoType.Floor && Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor && Farm.Instance.EditModeMgr.FloorMode.FloatingFacility == this)
                        {
                            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);
                            Farm.Instance.EditModeMgr.FloorMode.OnReload(item);
                        }
                        Farm.Instance.AddFacilityObject(this.ResourceName, base.ObjectId, item);
                        // The callback can run after the placeholder is already gone, so the
                        // destroy is guarded.
                        if (null != base.gameObject)
                        {
                            GameObject.Destroy(base.gameObject);
                        }
                    }
                });
                yield break;
            }
            // GetComponentsInChildren also returns this object's own transform, so the root name
            // takes part in both matches.
            List<Transform> children = new List<Transform>(base.GetComponentsInChildren<Transform>());
            DecoUseType useType = DecoUseType.IdleA;
            // Tries values from IdleA upward while the numeric value stays below 4, and stops at
            // the first one that some child name starts with. If none matches, decoType keeps
            // whatever value it already held.
            while (((int) useType) < 4)
            {
                Transform findChild = children.Find(delegate(Transform x) {
                    return x.name.StartsWith(((DecoUseType) useType).ToString());
                });
                if (null != findChild)
                {
                    this.decoType = useType;
                    break;
                }
                useType = (DecoUseType) (((int) useType) + 1);
            }
            int count = children.Count;
            for (int i = 0; i < count; i++)
            {
                Transform child = children[i];
                // Collection uses "contains", while detection above used "starts with". A child
                // named after the chosen type anywhere in its name therefore becomes a slot and
                // gets a matching null occupant.
                if (child.name.IndexOf(this.decoType.ToString()) > -1)
                {
                    this.useObjects.Add(child);
                    this.qltons.Add(null);
                }
                // This check is separate from the slot check, so one child can be both a use slot
                // and a walk point.
                if (child.name.IndexOf("Walk") > -1)
                {
                    this.roads.Add(child);
                }
            }
            if (this.useObjects.Count == 0)
            {
                this.decoType = DecoUseType.None;
            }
            // Waits one frame before SetInfo, which reads terrain, user state and Data.
            yield return null;
            this.SetInfo();
        }

        /// <summary>
        /// Marks walk tiles, then collects the happy seconds entries that belong to this deco and
        /// shows an indicator for them, resets the shared sound cycle and starts the butterfly
        /// coroutine.
        /// </summary>
        public void SetInfo()
        {
            this.MarkWorld();
            List<HappySecondsInfo> visitingList = new List<HappySecondsInfo>();
            User user = User.Instance;
            // When visiting, the visited user's received entries matching this ObjectId are used.
            if (user.IsVisiting)
            {
                if (user.VisitingUserReceivedHappySeconds != null)
                {
                    List<HappySecondsInfo> list = (from x in user.VisitingUserReceivedHappySeconds
                        where x.ObjectId == base.ObjectId
                        select x).ToList<HappySecondsInfo>();

                    foreach (HappySecondsInfo happySecondsInfo in list)
                    {
                        // On a player visit every matching entry goes to the indicator. On an NPC
                        // visit none are added, so no indicator appears.
                        if (!user.IsVisitingNpc)
                        {
                            visitingList.Add(happySecondsInfo);
                        }
                        // If the visitor's own entry is present, or this is an NPC visit, the loop
                        // effect is created once. That existing effect then blocks another touch
                        // in HappySecondsTouchAsync.
                        if (happySecondsInfo.FriendUserId == user.UserId || user.IsVisitingNpc)
                        {
                            if (this.effect == null)
                            {
                                this.effect = Effect.Create("HappySecondsLoop.prefab", base.transform.position);
                                // Scales the effect to the footprint: RowSize by Height by
                                // ColSize.
                                this.effect.transform.localScale = new Vector3((float) base.RowSize, (float) this.Data.Height, (float) base.ColSize);
                            }
                        }
                    }
                }
            }
            else if (user.ReceivedHappySeconds != null)
            {
                foreach (KeyValuePair<long, HappySecondsInfo> happySecondsInfoKeyValuePair in user.ReceivedHappySeconds)
                {
                    // At home, only uncollected entries (ReceivedAt is 0) for this ObjectId go to
                    // the indicator.
                    if (happySecondsInfoKeyValuePair.Value.ReceivedAt == 0 && happySecondsInfoKeyValuePair.Value.ObjectId == base.ObjectId)
                    {
                        visitingList.Add(happySecondsInfoKeyValuePair.Value);
                    }
                }
            }
            if ((visitingList != null) && (visitingList.Count > 0))
            {
                // An indicator is created only when at least one entry was collected; otherwise
                // Indicator keeps its previous value.
                this.Indicator = HappySecondsIndicator.Create(this, visitingList);
            }
            // The counter is shared by all decos, so each SetInfo restarts the three-clip cycle in
            // HappySecondsSound at its first clip.
            StaticObjects.Instance.happySecondsSoundCount = 0;
            base.StartCoroutine(this.Butterfly());
        }

        private void OnDestroy()
        {
            this.roads.Clear();
            this.ClearButterfly();
        }

        /// <summary>
        /// Endless loop for flower decos. It waits a random 0 to 10 s, shows one of three
        /// butterflies for 10 to 30 s, removes it, and rests 5 to 25 s. The global limit is checked
        /// only once, at the start.
        /// </summary>
        private IEnumerator Butterfly()
        {
            if (this.Data.DecoType != DecoType.Flower)
                yield break;

            if (StaticObjects.Instance.butterflyList.Count >= StaticObjects.Instance.butterflyLimit)
                yield break;

            // Waits, polling once a second, until the deco is out of storage and has an ObjectId.
            while (this.Model.IsStored || string.IsNullOrEmpty(this.ObjectId))
            {
                yield return new WaitForSeconds(1f);
            }

            float fRatio = SettingData.GetSettingValueAsFloat("ButterflyFlyingPositionRatio", 0.8f);

            Transform etcPositionTrasform = null;

            // The child search runs only if there are children. A "ButterflyPosition" child
            // replaces the height-based offset.
            if (transform.childCount > 0)
            {
                List<Transform> children = new List<Transform>(GetComponentsInChildren<Transform>());
                etcPositionTrasform = children.Find(delegate(Transform x) {
                    return x.name == "ButterflyPosition";
                });
            }

            while (true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 10f));

                // The integer Range has an exclusive maximum, so rand is 1, 2 or 3 and picks
                // Butterfly01 to Butterfly03.
                int rand = UnityEngine.Random.Range(1, 4);
                Vector3 defaultButterflyPosition = new Vector3(-0.6f, 0.49f, -0.6f) + this.transform.position;

                Vector3 butterflyPosition = defaultButterflyPosition;

                if (etcPositionTrasform != null)
                {
                    butterflyPosition = defaultButterflyPosition + etcPositionTrasform.localPosition;
                }
                else
                {
                    // Without a marker, the butterfly rises by Height times the ratio. For
                    // example, Height 2 with ratio 0.8 gives y = position.y + 0.49 + 1.6 =
                    // position.y + 2.09.
                    butterflyPosition.y += this.Data.Height * fRatio;
                }

                Effect.CreateAsync(string.Format("Butterfly0{0}.prefab", rand), butterflyPosition, (Effect effect) =>
                {
                    // 머물던 데코 파괴로인해 버터플라이 이펙트가 로딩완료되지 않았을 수 있다
                    // 데코가 파괴되었다면 무시
                    if (this != null)
                    {
                        // The comparison uses Unity's overloaded null check, which reports a
                        // destroyed component as null.
                        this.butterfly = effect;

                        StaticObjects.Instance.butterflyList.Add(this.butterfly.gameObject);
                    }
                });

                yield return new WaitForSeconds(UnityEngine.Random.Range(10f, 30f));
                // Removes this cycle's butterfly before the rest period.
                this.ClearButterfly();
                yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 25f));
            }
        }

        /// <summary>
        /// Takes the current butterfly out of the shared list, so it no longer counts toward
        /// butterflyLimit, and destroys its GameObject.
        /// </summary>
        public void ClearButterfly()
        {
            if (null != this.butterfly)
            {
                if (StaticObjects.Instance.butterflyList.Contains(butterfly.gameObject))
                {
                    StaticObjects.Instance.butterflyList.Remove(this.butterfly.gameObject);
                }

                GameObject.Destroy(this.butterfly.gameObject);
            }
        }

        /// <summary>
        /// Exactly one branch runs, in this priority order: edit mode, visiting, pending indicator,
        /// normal tap.
        /// </summary>
        public void OnClick()
        {
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                base.OnClick();
            }
            else if (User.Instance.IsVisiting)
            {
                this.OnClickHappySeconds();
            }
            else if (this.Indicator != null)
            {
                // At home, a pending indicator means a tap collects the gift rather than opening
                // info.
                this.ReceiveGiftCoin();
            }
            else
            {
                this.PlaySoundByClick();

                // A deco still floating during placement gets only the click sound.
                if (this.IsFloating)
                {
                    return;
                }

                // Sends the melvator nearest to this deco's column and row to use it.
                FarmMelvator melvator = Farm.Instance.MelvatorManager.GetNearestMelvator(base.Col, base.Row);

                if (melvator != null)
                {
                    melvator.MoveToDeco(this);
                }

                MainCamera.Instance.MoveCamera(base.gameObject.transform.position, FloatingType.Menu, false);

                // SRare decos count as landmarks for the panel, and SRare or Landmark-type decos
                // take their landmark index from IntParams[0]. Any other deco, or one with no
                // IntParams, passes index 0.
                bool isLandmark = this.Data.Rank == Deco_Rank.SRare;
                int LandmarkIndex = 0;
                if (isLandmark || this.Data.DecoType == DecoType.Landmark)
                {
                    if(this.Data.IntParams != null && this.Data.IntParams.Count > 0)
                        LandmarkIndex = this.Data.IntParams[0];
                }
                FloatingUI.Instance.DecoInfo.Show(base.gameObject, ObjectId, this.Data, isLandmark, LandmarkIndex);
            }
        }

        /// <summary>
        /// Checks whether a visitor may touch this deco, then runs the touch on CoroutineManager.
        /// Running it there lets the coroutine continue if this deco is destroyed, which is why the
        /// touch code rechecks this != null.
        /// </summary>
        private void OnClickHappySeconds()
        {
            SettingData settingData;
            ConstData.Instance.Setting.TryGetValue("HappySecondsUnlockLevel", out settingData);
            if (settingData == null)
            {
                return;
            }

            // int.Parse throws if the setting is not an integer.
            int unlockLevel = int.Parse(settingData.Value);
            if (User.Instance.Info.Level < unlockLevel)
            {
                return;
            }

            // NPC visits skip the per-object touch limit.
            if (!User.Instance.IsVisitingNpc)
            {
                int touchCount = 0;
                List<HappySecondsInfo> receivedHappySeconds = User.Instance.VisitingUserReceivedHappySeconds;
                if (receivedHappySeconds != null)
                {
                    // Counts how many received entries the visited user already has for this
                    // ObjectId.
                    touchCount = receivedHappySeconds.Count(x => x.ObjectId == this.ObjectId);
                }

                int touchLimit = 0;
                FacilityData facilityData = null;
                if (!ConstData.Instance.Facility.TryGetValue(this.DataId, out facilityData))
                {
                    return;
                }

                if (facilityData == null)
                {
                    return;
                }

                touchLimit = facilityData.HappySecondTouchLimitCnt;
                // For example, with a limit of 3 and 3 entries already present, the touch is
                // refused.
                if (touchCount >= touchLimit)
                {
                    return;
                }
            }

            CoroutineManager.Instance.StartCoroutine(this.HappySecondsTouchAsync());
        }

        /// <summary>
        /// Collects a pending happy seconds gift. It does nothing while visiting, because the
        /// indicator then belongs to the visited farm.
        /// </summary>
        public void ReceiveGiftCoin()
        {
            if (User.Instance.IsVisiting)
            {
                return;
            }

            this.StartCoroutine(this.HappySecondsReceiveAsync());
        }

        /// <summary>
        /// Gives the melvator the first free slot and returns false when none is free. It does not
        /// check whether the melvator already holds a slot, so two calls occupy two slots.
        /// </summary>
        public bool Use(FarmMelvator melvator)
        {
            if (this.IsFull)
            {
                return false;
            }

            int index = this.qltons.IndexOf(null);
            this.qltons[index] = melvator;
            return true;
        }

        public void Unuse(FarmMelvator melvator)
        {
            // Frees only the first slot held by this melvator. A melvator without a slot is
            // ignored.
            int index = this.qltons.IndexOf(melvator);
            if (index < 0)
            {
                return;
            }
            this.qltons[index] = null;
        }

        /// <summary>
        /// Returns the use transform whose index matches the melvator's slot, or null if it holds
        /// none.
        /// </summary>
        public Transform GetUseObject(FarmMelvator melvator)
        {
            int index = this.qltons.IndexOf(melvator);
            if (index < 0)
            {
                return null;
            }
            return this.useObjects[index];
        }

        /// <summary>
        /// Only a floating deco can land. When a placement limit is hit, the deco is unselected and
        /// destroyed instead of landing.
        /// </summary>
        public override bool Land()
        {
            if (!this.IsFloating)
            {
                return false;
            }

            if (!this.CheckLandableCount())
            {
                this.ClearState();
                Destroy(this.gameObject);

                return false;
            }

            bool landed = base.Land();
            // After the base landing, re-marks the tiles under the walk points at their current
            // positions.
            this.MarkWorld();

            return landed;
        }

        /// <summary>
        /// Resets the press, float, drag and move flags and the edit UI before the refused deco is
        /// destroyed, so edit mode does not keep a selection on it.
        /// </summary>
        private void ClearState()
        {
            this.IsPressed = false;
            this.IsFloating = false;
            this.IsDragging = false;
            this.IsMoving = false;

            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);

            // The grid stays visible while marking mode is still active.
            if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
            {
                Farm.Instance.HideGrid();
            }

            FloatingUI.Instance.building.Hide();
            FarmUI.Instance.bottom.SlideUp();

            Fence fence = this.GetComponent<Fence>();
            if (null != fence)
            {
                fence.Unlink();
            }
        }

        /// <summary>
        /// Returns false and shows a message once a placement category is at its limit. QA_GLOBAL
        /// builds and non-Deco facilities always pass.
        /// </summary>
        private bool CheckLandableCount()
        {
            if( Melvator.Version.DeployTarget == DeployTarget.QA_GLOBAL )
            {
                return true;
            }

            if (this.Data.Type != FacilityType.Deco)
            {
                return true;
            }

            int fenceAndRoadLimit = 0;
            int decoLimit = 0;
            int floorLimit = 0;

            // A move is a relocation of an existing deco, so counting runs only for new
            // placements.
            if (!this.IsMoving)
            {
                // Counts placed decos into three buckets: fence and road together, floor, and
                // every other deco type. Stored decos are skipped.
                foreach (var facility in Farm.Instance.Terrain.Facilities)
                {
                    if (facility.Value.Data.Type != FacilityType.Deco)
                    {
                        continue;
                    }

                    if (facility.Value.Model.IsStored)
                    {
                        continue;
                    }

                    if (facility.Value.Data.DecoType == DecoType.Fence ||
                        facility.Value.Data.DecoType == DecoType.Road)
                    {
                        fenceAndRoadLimit++;
                    }
                    else if (facility.Value.Data.DecoType == DecoType.Floor)
                    {
                        floorLimit++;
                    }
                    else
                    {
                        decoLimit++;
                    }
                }

                if (this.Data.DecoType == DecoType.Fence ||
                    this.Data.DecoType == DecoType.Road)
                {
                    int ret = SettingData.GetSettingValueAsInteger("FenceLandLimit", 200);

                    // The check uses <=, so the count may reach at most ret - 1 before this one
                    // lands. For example, FenceLandLimit 200 with 200 fences and roads placed is
                    // refused.
                    if (ret <= fenceAndRoadLimit)
                    {
                        FloatingMessage.Create(L.Get("Limit.Land.Fence"));
                        return false;
                    }
                }
                else if( this.Data.DecoType == DecoType.Floor)
                {
                    int ret = SettingData.GetSettingValueAsInteger("FloorLandLimit", 150);

                    if (ret <= floorLimit)
                    {
                        FloatingMessage.Create(L.Get("Limit.Land.Floor"));
                        return false;
                    }
                }
                else
                {
                    int ret = SettingData.GetSettingValueAsInteger("DecoLandLimit", 100);

                    if (ret <= decoLimit)
                    {
                        FloatingMessage.Create(L.Get("Limit.Land.Deco"));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Converts each walk point's world position to a tile column and row and marks that tile
        /// for this deco.
        /// </summary>
        public void MarkWorld()
        {
            foreach (Transform road in this.roads)
            {
                int col;
                int row;
                Coordinate.WorldToIndex(road.position, out col, out row);

                Farm.Instance.Terrain.Tiles.MarkWorld(this, col, row, false);
            }
        }

        /// <summary>
        /// Performs a visitor's touch. Local state is updated optimistically, the server is called,
        /// and the local changes are reverted if the request fails. The visited user must be in the
        /// player's Follows list.
        /// </summary>
        private IEnumerator HappySecondsTouchAsync()
        {
            if (User.Instance.Follows == null
                || !User.Instance.Follows.Contains(User.Instance.VisitingUserId))
            {
                yield break;
            }

            var helper = HappySecondsObject.Instance;
            var recommendIndicatorHelper = HappySecondsRecommendIndicator.Instance;

            // A missing helper, an effect already shown on this deco, or no touches left all play
            // the "no seconds" sound and stop.
            if (helper == null || null != this.effect || helper.TouchRemains <= 0)
            {
                SoundManager.Instance.PlaySound("se155_happy_tap_noSec.ogg", SoundType.E_EFFECT_TYPE);

                yield break;
            }

            this.PlaySoundByClick();

            // TryTouch consumes a touch; TryTouchReverse in the failure handler returns it.
            if (!helper.TryTouch())
            {
                yield break;
            }

            var userId = User.Instance.VisitingUserId;
            // Creates the per-user daily counter when needed, then counts this touch under the
            // visited user's id.
            if (User.Instance.HappySecondsTouchCountOnToday == null)
            {
                User.Instance.HappySecondsTouchCountOnToday = new Dictionary<string, int>();
            }

            if (!User.Instance.HappySecondsTouchCountOnToday.ContainsKey(userId))
            {
                User.Instance.HappySecondsTouchCountOnToday[userId] = 0;
            }

            User.Instance.HappySecondsTouchCountOnToday[userId]++;

            if (FarmUI.Instance.friendState != null && FarmUI.Instance.friendState.labelTouchCount != null)
            {
                FarmUI.Instance.friendState.labelTouchCount.text = helper.TouchRemains.ToString();
            }

            if (recommendIndicatorHelper != null)
            {
                recommendIndicatorHelper.OnSuccessHappySeconds(this.ObjectId);
            }

            // Without a recommend indicator the shown gain is 0, so the label reads "+0".
            int reduceTime = recommendIndicatorHelper != null ?
                recommendIndicatorHelper.GetReduceTime(this.ObjectId) : 0;

            this.HappySecondsEffect(reduceTime);
            HappySecondsSound();

            var visitingUserId = User.Instance.VisitingUserId;
            var touchHelper = new ActionHelper<ResponseHappySeconds>(
                new HappySecondsTouchAction(
                    User.Instance.Context,
                    visitingUserId,
                    this.ObjectId,
                    this.DataId,
                    GameSettings.Locale)
                {
                    GameObject = this.gameObject
                });
            yield return touchHelper.StartCoroutine(
                delegate (ResponseHappySeconds response) {
                    // A null response skips all updates.
                    if (response == null)
                    {
                        return true;
                    }

                    User user = User.Instance;
                    user.UpdateTodayHappySeconds(response.UpdateHappySeconds);

                    // A negative remaining count leaves the stored value unchanged.
                    if (response.HappySecondsRemainCountOnToday >= 0)
                    {
                        user.HappySecondsRemainCountOnToday = response.HappySecondsRemainCountOnToday;
                    }

                    // The deco may have been destroyed while waiting, so item drops receive null
                    // instead of its GameObject.
                    GameObject obj = (this != null && this.gameObject != null) ? this.gameObject : null;

                    if (!string.IsNullOrEmpty(response.ExpandMaterialId))
                    {
                        user.EventEarnItem(obj, response.ExpandMaterialId, 1);
                    }

                    if (response.EventNewYearCharacter >= 0)
                    {
                        user.EventNewYear = response.EventNewYear;
                        EventNewYearDropItem.EarnNewYearCharacter(obj, response.EventNewYearCharacter);
                    }

                    if (response.IsGetWhiteDayRandomBox)
                    {
                        EventWhiteDayDropItem.EarnWhiteDayRandomBox(obj);
                        user.IsGetWhiteDayRandomBox = true;
                    }

                    // The temporary happy tap music plays only for the first successful touch on
                    // this farm, and the flag is then cleared.
                    if (Farm.Instance.isFirstHappySecond)
                    {
                        SoundManager.Instance.ChangeTemporaryBGM("bgm_f011_happy_tap.ogg", false, true);
                        Farm.Instance.isFirstHappySecond = false;
                    }

                    return true;
                },
                delegate (ResponseHappySeconds response) {
                    // The failure handler undoes the optimistic steps: the daily count, the
                    // consumed touch, the label and the effect.
                    User user = User.Instance;

                    if (user.HappySecondsTouchCountOnToday != null && user.HappySecondsTouchCountOnToday.ContainsKey(user.VisitingUserId))
                    {
                        user.HappySecondsTouchCountOnToday[user.VisitingUserId]--;
                    }

                    if (helper != null)
                    {
                        helper.TryTouchReverse();
                        if (FarmUI.Instance.friendState != null && FarmUI.Instance.friendState.labelTouchCount != null)
                        {
                            FarmUI.Instance.friendState.labelTouchCount.text = helper.TouchRemains.ToString();
                        }
                    }

                    if (null != this.effect)
                    {
                        GameObject.Destroy(this.effect.gameObject);
                    }

                    // For AlreadyCompleted the handler shows a "deco full" message and returns
                    // true; every other failure result returns false. Both values are handed back
                    // to ActionHelper.
                    if (response.Result == ResultType.AlreadyCompleted)
                    {
                        if (this != null && this.gameObject != null)
                        {
                            var _msg = L.Get("Msg.HappySeconds.DecoFull");
                            FloatingMessage.Create(_msg, this.gameObject);
                        }
                        return true;
                    }
                    return false;
                });
            // After an OK result, the add sound plays after 0.5 s. The event fires 0.7 s later,
            // only if the deco still exists.
            if ((touchHelper.Response != null) && (touchHelper.Response.Result == ResultType.OK))
            {
                yield return new WaitForSeconds(0.5f);
                SoundManager.Instance.PlaySound("se156_happy_tap_add.ogg", SoundType.E_EFFECT_TYPE);

                yield return new WaitForSeconds(0.7f);
                
                if (this != null && this.gameObject != null)
                {
                    GameEvent.OnHappySecondsAdded(this.gameObject, new CommonEventArgs(this.DataId));
                }
            }
        }

        /// <summary>
        /// Collects one pending entry from the indicator and confirms it with the server. A locked
        /// indicator is ignored.
        /// </summary>
        private IEnumerator HappySecondsReceiveAsync()
        {
            var indicator = this.Indicator as HappySecondsIndicator;
            if ((null == indicator) || indicator.Lock)
            {
                yield break;
            }

            var info = indicator.Receive();

            // The indicator is cleared as soon as its last entry is taken, before the server
            // answers.
            if (indicator.infoList.Count == 0)
            {
                this.Indicator = null;
            }

            if (info == null)
            {
                yield break;
            }

            this.PlaySoundByClick();

            var helper = new ActionHelper<ResponseBase>(
                new HappySecondsReceiveAction(User.Instance.Context, info.Key)
                {
                    GameObject = this.gameObject
                });

            yield return helper.StartCoroutine(
                delegate (ResponseBase response) {
                    return true;
                },
                delegate (ResponseBase response) {
                    // On failure, spends 1 of a fixed currency id before checking the result.
                    User.Instance.SpendCurrency(
                        "10500000",
                        1,
                        "happyseconds_receive_error");

                    if (response.Result == ResultType.AlreadyCompleted)
                    {
                        return true;
                    }

                    return false;
                });
        }

        /// <summary>
        /// Creates the loop effect, which also marks the deco as touched, and a rank-specific
        /// particle burst showing "+reduceTime". SRare and Rare have their own particles; every
        /// other rank gets the normal one.
        /// </summary>
        private void HappySecondsEffect(int reduceTime)
        {
            this.effect = Effect.Create("HappySecondsLoop.prefab", base.transform.position);
            this.effect.transform.localScale = new Vector3((float) base.RowSize, (float) this.Data.Height, (float) base.ColSize);

            Vector3 pos = MainCamera.Instance.WorldToUIPoint(base.transform.position);
            // Lifts the UI position by Height times 0.06. For example, Height 3 raises it by 0.18.
            pos.y += this.Data.Height * 0.06f;

            UIEffect indcatorEffect = null;
            if (this.Data.Rank == Deco_Rank.SRare)
            {
                indcatorEffect = UIEffect.Create("HappySecondsParticlesSrare", pos, pos);
            }
            else if (this.Data.Rank == Deco_Rank.Rare)
            {
                indcatorEffect = UIEffect.Create("HappySecondsParticlesRare", pos, pos);
            }
            else
            {
                indcatorEffect = UIEffect.Create("HappySecondsParticlesNormal", pos, pos);
            }

            if (null != indcatorEffect)
            {
                UILabel label = indcatorEffect.GetComponentInChildren<UILabel>();
                if (null != label)
                {
                    label.text = string.Format("+{0}", reduceTime);
                }
            }
        }

        /// <summary>
        /// Cycles three clips with the shared counter modulo 3: counts 0, 1, 2 and 3 play sec1,
        /// sec2, sec3 and then sec1 again.
        /// </summary>
        private static void HappySecondsSound()
        {
            if (StaticObjects.Instance.happySecondsSoundCount % 3 == 0)
            {
                SoundManager.Instance.PlaySound("se152_happy_tap_sec1.ogg", SoundType.E_EFFECT_TYPE);
            }
            else if (StaticObjects.Instance.happySecondsSoundCount % 3 == 1)
            {
                SoundManager.Instance.PlaySound("se153_happy_tap_sec2.ogg", SoundType.E_EFFECT_TYPE);
            }
            else if (StaticObjects.Instance.happySecondsSoundCount % 3 == 2)
            {
                SoundManager.Instance.PlaySound("se154_happy_tap_sec3.ogg", SoundType.E_EFFECT_TYPE);
            }

            StaticObjects.Instance.happySecondsSoundCount += 1;
        }
    }
}
