/*
 * Fills one shop list slot for a facility or decoration, then lets the player drag it out of the
 * list to place it on the farm. ShowShop (sale entries) and ShowStored (stored inventory) both
 * start with Init, which checks the id and hides every optional label. Each then turns on only the
 * labels that apply and sets IsEnabled, which fades the icon and gates dragging. OnPress records
 * the pressed id in a static shared by all slots and may start the icon following the pointer.
 * OnDrag hands off to the farm's placement or floor mode once the pointer rises past a line near
 * the shop button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Slot {
    public class FarmShopSlot : ScrollListItem {
        /// <summary>
        /// Alpha-only tints for the icon and its container; the white RGB keeps the sprite colors
        /// and only the transparency changes.
        /// </summary>
        private static readonly Color disabledColor = new Color(1f, 1f, 1f, .4f);
        private static readonly Color enabledColor = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Static, so it is shared by every slot. It is only written when the storage entry itself
        /// is shown, so slots filled before it in a pass read the value from an earlier pass, which
        /// starts as false.
        /// </summary>
        private static bool isSpecialStorageInstalled = false;

        /// <summary>
        /// Static id of the slot under the current press. OnPress sets it and clears it on release,
        /// and OnDrag does nothing while it is empty, so a drag counts only between a press and its
        /// release.
        /// </summary>
        private static string pressedDataId = string.Empty;

        public GameObject IconEvent;
        public UILabel LabelDP;

        public UILabel LabelSize;
        public UILabel labelCountSlash;
        public UILabel labelCount;
        public UILabel labelCountMax;

        public UISprite icon;
        public UISprite alphaContainer;
        public UISprite separateLine;
        public UISprite Bg;

        public UILabel LabelName;
        public UILabel LabelPrice;
        public GameObject IconCash;
        public GameObject IconGameMoney;
        public GameObject IconMelvatorPoint;

        public UILabel LabelPriceDP1;
        public UILabel LabelStock;
        public UILabel LabelUnlock;

        public Vector3 PosNameUpper;
        public Vector3 PosNameCenter;
        public Vector3 PosPriceLeft;
        public Vector3 PosPriceCenter;
        public Vector3 PosStockLeft;
        public Vector3 PosStockCenter;

        public Color LabelNormal;
        public Color LabelGreen;
        public Color BgNormal;
        public Color BgGreen;
        public Color BgInventory;

        public GameObject BtnMelvatorDesc;
        public Vector3 PosGeneralLeft;
        public Vector3 PosGeneralCenter;
        public Vector3 PosGeneralRight;

        public UILabel LandmarkDesc;

        // 한정마크 GameObject, 남은 시간 UILabel
        public GameObject LimitedSell;
        public UILabel LimitedSellTimeLabel;

        // 데이터 ID
        public string dataId {
            get;
            private set;
        }

        /// <summary>
        /// Reset on every press and set once placement starts, so one drag creates at most one
        /// temporary facility.
        /// </summary>
        private bool created;

        private bool isEnabled;

        /// <summary>
        /// Setting this fades the icon and container to the disabled tint and switches the child
        /// UIPlayTween components to match. OnPress and OnDrag read it to refuse dragging a locked
        /// or sold-out entry.
        /// </summary>
        public bool IsEnabled {
            get {
                return isEnabled;
            }
            set {
                isEnabled = value;

                if (isEnabled) {
                    icon.color = enabledColor;
                    alphaContainer.color = enabledColor;
                } else {
                    icon.color = disabledColor;
                    alphaContainer.color = disabledColor;
                }

                if (playTweens != null) {
                    foreach (var tween in playTweens)
                        tween.enabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// Pulse tween added to the icon only while this slot is the shop's focused item; Init
        /// creates it or destroys it on each refresh.
        /// </summary>
        private TweenScale tweenScale;

        /// <summary>
        /// Filled in Start, so before Start runs the null check in IsEnabled skips the tweens.
        /// </summary>
        private UIPlayTween[] playTweens;

        /// <summary>
        /// True when placing should reuse a stored facility (CreateFacility) instead of buying a
        /// new one (CreateTempFacility).
        /// </summary>
        private bool isStoredDeco;
        /// <summary>
        /// Set for special-shop facilities other than the storage and the market; such entries stay
        /// disabled until the storage is installed.
        /// </summary>
        private bool isFacilitySpecial;
        private bool isFacilitySpecialDisabled;

        /// <summary>
        /// Facility definition of the last shown id, read later by OnShowDesc.
        /// </summary>
        private FacilityData data;

        /// <summary>
        /// Drag state for the lifted icon: originPos is where it snaps back when the press ends or
        /// placement starts.
        /// </summary>
        private bool isDragging;
        private Vector3 originPos;

        /// <summary>
        /// Shows a sale entry. Returns early, leaving the labels hidden by Init, when the id is
        /// unknown, has no sales info, or is a landmark with no landmark rows. The branches are
        /// exclusive: stock count if the player has stored copies, otherwise an unlock notice when
        /// locked, otherwise the price when the count limit is not reached.
        /// </summary>
        public void ShowShop(string dataId) {
            if (!Init(dataId))
                return;

            if (!ConstData.Instance.Facility.TryGetValue(dataId, out data))
                return;

            var user = User.Instance;

            var objectCount = 0;
            var limitCount = 0;

            var isMelvatorDeco = data.Type == Types.FacilityType.Melvator;
            // objectCount is how many the player owns and limitCount the cap, where 0 means no
            // cap.
            var info = user.FindSalesInfo(dataId, isMelvatorDeco, out objectCount, out limitCount);

            if (info == null)
                return;

            LandmarkData landmarkData = null;
            var isLandmark = data.DecoType == Types.DecoType.Landmark;
            if ( isLandmark ) {
                var lmList = ConstData.Instance.Landmark.FindAll( t => t.DataId == dataId );
                if ( lmList.Count == 0 )
                    return;
                
                // Sorting by level and taking the last row picks the highest level; for rows at
                // levels 1, 2 and 3 the shop shows level 3's icon, reduction and green points.
                lmList.Sort( (x,y) => x.Level.CompareTo(y.Level) );

                landmarkData = lmList[ lmList.Count - 1 ];
            }

            // The icon path is chosen by the id's leading character; landmarks also pass the
            // prefab index of their selected row.
            var isDecoItem = dataId.StartsWith("9");

            if (isDecoItem) {
                if (isLandmark)
                    UIHelper.SetDecoIcon(icon, landmarkData.DataId, landmarkData.PrefabIdx, 70f / 60f, rotated: false, crop: false);
                else
                    UIHelper.SetDecoIcon(icon, dataId, 70f / 60f, rotated: false, crop: false);
            } else
                UIHelper.SetFacilityIcon(icon, dataId, 1f);

            icon.MakePixelPerfect();

            // 시설물은 사이즈 표시
            if (LabelSize != null && (data.Type != Types.FacilityType.Melvator && data.Type != Types.FacilityType.Livestock)) {
                // Shown as columns by rows, for example 2x3 for ColSize 2 and RowSize 3.
                LabelSize.gameObject.SetActive(true);
                LabelSize.text = string.Format("{0}x{1}", data.ColSize, data.RowSize);
            }

            // 창고 설치 여부를 갱신 (창고 구입시 유용하게 사용)
            if (info.ObjectId == Define.SpecialStorageId)
                isSpecialStorageInstalled = (objectCount > 0);

            // 특수 시설물 체크 (단, 창고와 마켓 시설물은 제외)
            isFacilitySpecial = (info.ShopType == ShopType.FacilitySpecial &&
                (info.ObjectId != Define.SpecialStorageId && info.ObjectId != Define.MarketId));

            // 특수 시설물에선 창고를 먼저 구입헤야 구입 가능
            isFacilitySpecialDisabled = (isFacilitySpecial && !isSpecialStorageInstalled);

            // 갯수 제한이 있으면 갯수 표시
            if (limitCount > 0 &&
                (info.ObjectId != Define.SpecialStorageId && info.ObjectId != Define.MelvatorFactoryId && !isLandmark)) {

                // Shown as owned over cap, for example 2 / 5, and only for capped entries that are
                // not the storage, the factory or a landmark.
                labelCountSlash.gameObject.SetActive(true);
                labelCount.text = objectCount.ToString();
                labelCountMax.text = limitCount.ToString();
            }

            if ( isLandmark && landmarkData != null && LandmarkDesc != null ) {
                LandmarkDesc.gameObject.SetActive(true);

                // The first IntParams entry is the base time reduction and defaults to 0 when
                // absent; the landmark row's Reduce is added on top.
                var reduce = data.IntParams != null && data.IntParams.Count > 0 ? data.IntParams[0] : 0;
                LandmarkDesc.text = L.Format("TimeReduce.4", reduce + landmarkData.Reduce);
            }

            // Landmark green points are added to the facility's own, and a negative total moves
            // the price or stock label left to make room for the DP cost label.
            var amountGreenPoint = data.GreenPoint;
            if (landmarkData != null)
                amountGreenPoint += landmarkData.GreenPoint;

            var storedCount = User.Instance.GetFacilityStoreCount(dataId);
            
            LabelName.transform.localPosition = PosNameCenter;
            LabelName.text = L.Facility(dataId);

            // Stored copies take priority over price and lock state, so a locked item the player
            // already owns can still be placed from stock.
            if (storedCount > 0 && data.Type != Types.FacilityType.Melvator) {
                LabelName.transform.localPosition = PosNameUpper;
                LabelStock.gameObject.SetActive(true);
                LabelStock.transform.localPosition = (amountGreenPoint < 0) ? PosStockLeft : PosStockCenter;
                LabelStock.text = L.Format("Shop.Stock", storedCount);

                isStoredDeco = true;
                IsEnabled = true;
                Bg.alpha = 1f;
            }
            else {
                // Two causes of locking: the user level is below the unlock level, or the item is
                // special and the storage is missing. The level message is checked first, so it
                // wins when both apply.
                var isLocked = (info.UnlockLevel > (int)user.Info.Level) || isFacilitySpecialDisabled;

                // 판매중이나 레벨 제한, 창고 개수로 해금 불가
                if (isLocked) {
                    LabelName.transform.localPosition = PosNameUpper;
                    LabelUnlock.gameObject.SetActive(true);

                    if (info.UnlockLevel > (int)user.Info.Level)
                        LabelUnlock.text = L.Format("Item.UnlockAtLevel", info.UnlockLevel);
                    else
                        LabelUnlock.text = L.Format("Facility.UnlockByStorage", L.Facility(Define.SpecialStorageId));
                }
                else if (limitCount == 0 || objectCount < limitCount) {
                    LabelName.transform.localPosition = PosNameUpper;
                    LabelPrice.gameObject.SetActive(true);
                    LabelPrice.transform.localPosition = (amountGreenPoint < 0) ? PosPriceLeft : PosPriceCenter;

                    // Only the first price entry is shown; the currency icons are toggled so
                    // exactly one matches its currency.
                    if (info.PriceInfo != null && info.PriceInfo.Count > 0) {
                        var priceInfo = info.PriceInfo[0];

                        LabelPrice.text = priceInfo.Price.ToString();

                        // 보유 부족을 붉게 표시
                        Color textColor;
                        // Only Melvator-point prices are checked against the player's balance and
                        // marked red when short; other currencies keep the normal brown.
                        string colorStr = (priceInfo.Currency == Types.CurrencyType.MelvatorPoint && !User.Instance.CheckCurrency(priceInfo.Id, priceInfo.Price)) ? "#FF0000FF" : "#714332FF";
                        if (ColorUtility.TryParseHtmlString(colorStr, out textColor))
                            LabelPrice.color = textColor;

                        IconCash.SetActive(priceInfo.Currency == Types.CurrencyType.Cash);
                        IconGameMoney.SetActive(priceInfo.Currency == Types.CurrencyType.GameMoney);
                        IconMelvatorPoint.SetActive(priceInfo.Currency == Types.CurrencyType.MelvatorPoint);
                    }
                }

                // Enabled needs all three conditions. With unlock level 5 and user level 4 it is
                // false; with limit 3 and 3 owned it is false; with limit 0 the count never
                // blocks. The background is dimmed to match.
                IsEnabled = (info.UnlockLevel <= (int)user.Info.Level) && (limitCount == 0 || objectCount < limitCount) && !isFacilitySpecialDisabled;
                Bg.alpha = IsEnabled ? 1f : 0.49019608f;
            }
            
            // DP 비용
            if (amountGreenPoint < 0 && (limitCount == 0 || objectCount < limitCount) && info.UnlockLevel <= (int)user.Info.Level && !isFacilitySpecialDisabled && LabelPriceDP1 != null) {
                // Shows the facility's own green-point cost as a positive number, for example -20
                // shows as 20.
                LabelPriceDP1.gameObject.SetActive(true);
                LabelPriceDP1.text = Mathf.Abs(data.GreenPoint).ToString();
            }

            if (BtnMelvatorDesc != null)
                BtnMelvatorDesc.SetActive(data.Type == Types.FacilityType.Melvator || data.DecoType == Types.DecoType.Landmark || data.Id == Define.MarketId);

            // Melvator entries use fixed general positions for both price labels, overriding the
            // left or center positions chosen above.
            if ( data.Type == Types.FacilityType.Melvator ) {
                LabelPrice.transform.localPosition = PosGeneralLeft;
                LabelPriceDP1.transform.localPosition = PosGeneralRight;
            }

            // Only a positive total reaches the DP label; costs were handled by LabelPriceDP1
            // above.
            ShowDPInfo(ref amountGreenPoint);

            // 이벤트(목록) 확인
            IconEvent.SetActive(Util.Event.IsEventDeco(User.Instance.HarvestInfo, dataId));

            // 한정마크 갱신
            string datetimeString = SettingData.GetSettingValue("UnrestrictedTime", "2020-3-29 23:59:00");
            // Entries whose close date differs from the configured unrestricted value count as
            // limited sales and get the badge and countdown.
            if (LimitedSell != null && LimitedSellTimeLabel != null) {
                // Each refresh can start another timer; earlier timers stop once the slot shows
                // another id or the badge is hidden, because of the checks inside StartTimer.
                LimitedSell.SetActive(info.CloseDate != datetimeString);

                // 타이머 갱신 코루틴
                if (LimitedSell.activeSelf)
                    StartCoroutine(StartTimer(info, data));
            }
        }

        // 목표 시간 까지 무한반복 시키는 코루틴임 (한정판마트 타이머 == 목표 시간)
        private IEnumerator StartTimer(SalesInformationData salesInfo, FacilityData data) {
            // The close date is parsed once and turned into a timestamp, so each tick only
            // subtracts the current timestamp.
            System.DateTime closeTime = System.DateTime.Parse(salesInfo.CloseDate);
            long closeTimeStamp = Timer.ToTimestamp(closeTime);

            while (true) {
                // 시간 갱신
                long now = Timer.GetTimestamp();
                long elapsed = closeTimeStamp - now;

                // 갱신 종료 조건 (시간 다되면 중단)
                if (elapsed <= 0)
                    break;

                // 창 닫힘, 갱신 대상 아이템 변경으로 인하여 갯신 중단
                if (LimitedSell == null || LimitedSell.activeSelf == false)
                    break;

                // Slots are reused in the scroll list, so when this slot is refilled with another
                // id the old timer ends instead of writing over the new entry's label.
                if (dataId.Equals(data.Id) == false)
                    break;

                System.TimeSpan elapsedDateTime = Timer.ToSpanTime(elapsed);
                string timeText = string.Empty;
                // Days and hours are shown while an hour or more remains; for example 90000
                // seconds left shows 1 day 1 hour. Under an hour, minutes and seconds are shown
                // instead; for example 3599 shows 59 min 59 sec. NGUI color tags make the numbers
                // green.
                if (elapsedDateTime.Days > 0 || elapsedDateTime.Hours > 0) {
                    timeText = string.Format("[00ff00]{0}[-]{1} [00ff00]{2}[-]{3}",
                        elapsedDateTime.Days,
                        L.Get("Time.Day", true),
                        elapsedDateTime.Hours,
                        L.Get("Time.Hour", true));
                } else {
                    timeText = string.Format("[00ff00]{0}[-]{1} [00ff00]{2}[-]{3}",
                        elapsedDateTime.Minutes,
                        L.Get("Time.Min", true),
                        elapsedDateTime.Seconds,
                        L.Get("Time.Sec", true));
                }

                // 타이머 갱신
                LimitedSellTimeLabel.text = timeText;

                // 0.1 초마다 갱신
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Shows an entry from the player's storage. A landmark uses the level of the placed copy,
        /// or level 1 when none is placed, and the method returns early when no landmark row
        /// matches that level.
        /// </summary>
        public void ShowStored(string dataId) {
            if (!Init(dataId))
                return;

            if (!ConstData.Instance.Facility.TryGetValue(dataId, out data))
                return;

            LandmarkData landmarkData = null;
            var isLandmark = data.DecoType == Types.DecoType.Landmark;
            if ( isLandmark ) {
                var facilityObjectId = User.Instance.GetFacilityObjectId( dataId );
                var lv = !string.IsNullOrEmpty( facilityObjectId ) ? User.Instance.Facility[ facilityObjectId ].Level : 1;
                landmarkData = ConstData.Instance.Landmark.Find( x => x.DataId == dataId && x.Level == lv );

                if ( landmarkData == null )
                    return;
            }

            if (data.Type == Types.FacilityType.Deco) {
                if ( isLandmark ) {
                    UIHelper.SetDecoIcon(icon, landmarkData.DataId, landmarkData.PrefabIdx, 70f / 60f, rotated: false, crop: false);

                    if (BtnMelvatorDesc != null)
                        BtnMelvatorDesc.SetActive( true );

                    if ( LandmarkDesc != null ) {
                        LandmarkDesc.gameObject.SetActive(true);

                        var reduce = data.IntParams != null && data.IntParams.Count > 0 ? data.IntParams[0] : 0;
                        LandmarkDesc.text = L.Format("TimeReduce.1", reduce + landmarkData.Reduce);
                    }
                }
                else
                    UIHelper.SetDecoIcon(icon, dataId, 70f / 60f, rotated: false, crop: false);
            } else
                UIHelper.SetFacilityIcon(icon, dataId, 1f);

            icon.MakePixelPerfect();

            // 시설물은 사이즈 표시
            if (LabelSize != null && (data.Type != Types.FacilityType.Melvator && data.Type != Types.FacilityType.Livestock)) {
                LabelSize.gameObject.SetActive(true);
                LabelSize.text = string.Format("{0}x{1}", data.ColSize, data.RowSize);
            }

            var amountGreenPoint = data.GreenPoint;
            if (landmarkData != null )
                amountGreenPoint += landmarkData.GreenPoint;

            // The inventory background tint marks stored entries apart from sale entries.
            Bg.color = BgInventory;

            var storedCount = User.Instance.GetFacilityStoreCount(dataId);
            
            LabelName.transform.localPosition = PosNameUpper;
            LabelName.text = L.Facility(dataId);

            LabelStock.gameObject.SetActive(true);
            LabelStock.transform.localPosition = (amountGreenPoint < 0) ? PosStockLeft : PosStockCenter;
            LabelStock.text = L.Format("Shop.Stock", storedCount);

            isStoredDeco = true;
            // Every stored entry uses the placement path for stored copies, but it can only be
            // dragged while the stock count is above zero.
            IsEnabled = (storedCount > 0);
            
            // green point
            if (amountGreenPoint < 0) {
                LabelPriceDP1.gameObject.SetActive(true);
                LabelPriceDP1.text = Mathf.Abs(data.GreenPoint).ToString();
            }

            ShowDPInfo(ref amountGreenPoint);

            // 이벤트(목록) 확인
            IconEvent.SetActive(Util.Event.IsEventDeco(User.Instance.HarvestInfo, dataId));

            // 한정마크 숨기기
            if (LimitedSell != null)
                LimitedSell.SetActive(false);
        }

        /// <summary>
        /// Shows the DP label only for a positive value, and only once the user level reaches the
        /// ShowGreenPointContainerLevel setting (7 when unset).
        /// </summary>
        private void ShowDPInfo(ref int dp) {
            if (dp <= 0)
                return;

            var showGreenPointContainerLevel = SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
            LabelDP.gameObject.SetActive((int)User.Instance.Info.Level >= showGreenPointContainerLevel);
            LabelDP.text = Mathf.Abs(dp).ToString();
        }

        private void ShowDPInfo(ref FacilityData data) {
            if (data == null || data.GreenPoint <= 0)
                return;

            var showGreenPointContainerLevel = SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
            LabelDP.gameObject.SetActive((int)User.Instance.Info.Level >= showGreenPointContainerLevel);
            LabelDP.text = Mathf.Abs(data.GreenPoint).ToString();
        }

        // btnMelvatorDesc 버튼에 연결
        public void OnShowDesc() {
            // Opens the guide that matches the entry in the same order as the button's visibility
            // rule in ShowShop: Melvator description, then landmark description, then market
            // guide.
            if (data == null)
                return;

            if (data.Type == Types.FacilityType.Melvator) {
                var ui = UIManager.Instance.Open<MelvatorDescUI>();
                if (ui != null)
                    ui.Init(dataId);
            }
            else if ( data.DecoType == Types.DecoType.Landmark ) {
                var ui = UIManager.Instance.Open<LandmarkDescUI>();
                if ( ui != null )
                    ui.Init( dataId );
            }
            else if ( data.Id == Define.MarketId ) {
                UIManager.Instance.Open<MarketGuideUI>();
            }
            
        }

        /// <summary>
        /// Common reset for both Show methods; returns false for an empty or unknown id without
        /// changing the slot. Every optional label is hidden here so a reused slot does not keep
        /// labels from its previous entry.
        /// </summary>
        private bool Init(string dataId) {
            if (string.IsNullOrEmpty(dataId))
                return false;

            var constData = ConstData.Instance;

            if (!constData.Facility.ContainsKey(dataId))
                return false;

            // isStoredDeco is cleared so a reused slot falls back to the purchase path unless a
            // Show method sets it again.
            this.dataId = dataId;
            isStoredDeco = false;

            IconEvent.SetActive(false);
            if (BtnMelvatorDesc != null)
                BtnMelvatorDesc.SetActive(false);
            if (LabelDP != null)
                LabelDP.gameObject.SetActive(false);

            LabelSize.gameObject.SetActive(false);
            LabelStock.gameObject.SetActive(false);
            LabelUnlock.gameObject.SetActive(false);
            labelCountSlash.gameObject.SetActive(false);
            LabelPrice.gameObject.SetActive(false);
            LabelPriceDP1.gameObject.SetActive(false);

            // The pulse tween is created only if it is missing, so refreshing the focused slot
            // keeps one tween running; other slots reset the scale and drop theirs.
            if (FarmUI.Instance.bottom.shop.FocusItemId == dataId) {
                if (tweenScale == null) {
                    tweenScale = icon.gameObject.AddComponent<TweenScale>();
                    tweenScale.duration = 1f;
                    tweenScale.from = Vector3.one;
                    tweenScale.to = new Vector3(1.2f, 1.2f, 1);
                    tweenScale.style = UITweener.Style.PingPong;
                    tweenScale.PlayForward();
                }
            } else {
                icon.transform.localScale = Vector3.one;
                if (null != tweenScale)
                    Destroy(tweenScale);
            }

            if ( LandmarkDesc != null )
                LandmarkDesc.gameObject.SetActive( false );

            return true;
        }

        private void Start() {
            playTweens = gameObject.GetComponentsInChildren<UIPlayTween>();
            if (!string.IsNullOrEmpty(dataId)) {
                foreach (var tween in playTweens)
                    tween.enabled = isEnabled;
            }
        }

        /// <summary>
        /// Press and release are both ignored while more than one finger is down.
        /// </summary>
        private void OnPress(bool value) {
            // 값을 다른 손가락으로부터 놓게 된 경우 무시한다.
            // 값을 넣는 손가락과 치우는 손가락이 다른 경우 무시한다.
            if ((value && Input.touchCount > 1) ||
                (!value && Input.touchCount > 1) )
                return;
            
            created = false;

            if (value) {
                // The id is recorded even when dragging is not allowed, since OnDrag checks
                // IsEnabled on its own.
                pressedDataId = dataId;

                var currentTab = FarmUI.Instance.bottom.shop.CurrentTab;
                // The icon is lifted only on tabs 0 and 2, and only when it is not already being
                // dragged.
                if (!isDragging && IsEnabled) {
                    if (currentTab == 0 ||
                        currentTab == 2 ) {
                        isDragging = true;
                        originPos = icon.transform.position;
                        StartCoroutine(FollowMousePosition());
                    }
                }
            }
            else {
                // On release the lifted icon returns to its bottom pivot and saved position, and
                // both tooltips are cleared.
                if (isDragging) {
                    isDragging = false;
                    icon.pivot = UIWidget.Pivot.Bottom;
                    icon.transform.position = originPos;
                }

                FarmUI.Instance.bottom.balloon.SetTarget(null, null, string.Empty, true);
                FarmUI.Instance.bottom.FacilitySpecialTooltip.SetTarget(null, null, string.Empty, true);

                pressedDataId = string.Empty;
            }
        }
        
        /// <summary>
        /// Centers the icon's pivot so it sits under the pointer, then follows the pointer every
        /// frame until isDragging is cleared.
        /// </summary>
        private IEnumerator FollowMousePosition() {
            icon.pivot = UIWidget.Pivot.Center;
            while (true) {
                if (!isDragging)
                    yield break;

                icon.transform.position = MainCamera.Instance.uiCamera.ScreenToWorldPoint(Input.mousePosition);
                yield return null;
            }
        }

		/// <summary>
		/// Runs placement when the pointer rises out of the list while a single finger is down.
		/// </summary>
		private void OnDrag(Vector2 delta)
		{
			//드래그중에 두개 이상의 손가락이 화면에 닿으면 건물이 튕겨나가는(?) 현상때문에
			//튕김 판별.
			if (Input.touchCount != 1)
				return;


            if (string.IsNullOrEmpty(pressedDataId) || !IsEnabled)
                return;

            // The threshold line is 50 screen pixels below the shop button; with the button at
            // y=120 the line is 70, so a pointer at y=80 starts placement.
            var pos = MainCamera.Instance.uiCamera.WorldToScreenPoint(FarmUI.Instance.bottom.btnShop.transform.position);
            var px = pos.y - 50;

            var dragThreshold = (Input.mousePosition.y - px) > 0;
            if (!created && dragThreshold) {
                // 아이템을 들어올렸으면 다시 내려놨다가 설치 화면으로 넘어간다.
                if (isDragging) {
                    // The lifted icon is put back first so the list looks untouched while the farm
                    // takes over the drag.
                    isDragging = false;
                    icon.pivot = UIWidget.Pivot.Bottom;
                    icon.transform.position = originPos;
                }

                // Marked before the lookups below, so even when a lookup fails this drag will not
                // try again.
                created = true;

                FarmUI.Instance.bottom.balloon.SetTarget(null, null, string.Empty, true);
                FarmUI.Instance.bottom.FacilitySpecialTooltip.SetTarget(null, null, string.Empty, true);

                // Floating UI is hidden, the camera is held and the bottom bar is slid down before
                // anything is created, so the new object can follow the drag.
                FloatingUI.FloatingUI.Instance.HideAll();
                MainCamera.Instance.Hold();
                FarmUI.Instance.bottom.SlideDown();

                FacilityData data = null;
                if (!ConstData.Instance.Facility.TryGetValue(pressedDataId, out data))
                    return;

                if (data == null)
                    return;

                // 바닥 모드
                if (EditModeBase.IsFloorType(data)) {
                    // Floor items switch to floor edit mode and start a fresh floating floor, with
                    // the continuous land-mode flags off.
                    FarmUI.Instance.SelectEditModeState(FarmUI.Instance.BtnFloorMode);

                    Facility facility = null;
                    Farm.Farm.Instance.EditModeMgr.FloorMode.Clear();
                    Farm.Farm.Instance.EditModeMgr.FloorMode.isContinueLandMode = false;
                    Farm.Farm.Instance.EditModeMgr.FloorMode.isContinueLandModeWithPurchase = false;
                    Farm.Farm.Instance.EditModeMgr.FloorMode.CreateFloatingFloor(out facility, pressedDataId);
                }
                else {
                    // New purchases create a temporary facility; stored entries place the stored
                    // instance with its saved model.
                    if (!isStoredDeco) {
                        Farm.Farm.Instance.CreateTempFacility(pressedDataId);
                    } else {
                        // store에 있는 오브젝트인 경우
                        var storadedObjectId = string.Empty;
                        Model.FacilityModel model = null;
                        if (User.Instance.TryGetStoredFacility(pressedDataId, out storadedObjectId, out model))
                            Farm.Farm.Instance.CreateFacility(storadedObjectId, model);
                    }

                    // 생산시설의 경우 콜리젼이 표시될 필요는 없다.
                    data = null;
                    // The grid is shown for any facility type except livestock.
                    if (ConstData.Instance.Facility.TryGetValue(dataId, out data)) {
                        if (data == null || data.Type != Melvator.Types.FacilityType.Livestock) {
                            Farm.Farm.Instance.ShowGrid();
                        }
                    }
                }
            }
        }
    }
}
