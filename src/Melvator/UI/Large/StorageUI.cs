/*
 * Runs a reusable warehouse window with two views that share one button: a sorted list of stored
 * items, and the materials needed to raise the warehouse one level. Show and ShowExtendOnly both
 * subscribe to item earn and spend events, and both load the warehouse's model, definition,
 * setting rows and extra capacity through SetStorageInfo. Show then builds the item grid over
 * several frames, while ShowExtendOnly goes straight to the materials view. UpdateExtend
 * recomputes isExtendable and the button state from the held materials and the level cap. OnBtn
 * either switches views or calls Extend, which checks the cap and the materials again, sends the
 * expansion request, then refreshes the farm facility and opens a result window.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Types = Melvator.Types;
using Farm = Melvator.Farm;
using GameEvent = Melvator.GameEvent;
using Model = Melvator.Model;
using Data = Melvator.Data;
using UI = Melvator.UI;
using Slot = Melvator.UI.Slot;
using Sound = Melvator.Sound;
using Effect = Melvator.Effect;
using small = Melvator.UI.small;
using Util = Melvator.Util;
using Action = Melvator.Action;
using GameAction = Melvator.GameAction;
using Response = Melvator.Response;
using Struct = Melvator.Struct;
using Screen = Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    public class StorageUI : ReusableUI
    {
        public UIGrid Grid;                  // ウィンドウ表示物
        public GameObject SlotPrefab;        // スロットファイル
        public UILabel labelStorage;         //現在の倉庫の最大木材数
        public UILabel labelBtn;             // ボタンのラベル
        public UILabel labelExtend;          // 倉庫拡張・解放後、容量表示
        public UILabel labelExtendInfo;      // 倉庫拡張・解放のダメージ
        public UIButton btnExtend;           // 木材購入用ボタン
        public UISlider slider;              //　倉庫マックス
        public GameObject items;             //　アイテム
        public GameObject materials;         // 追加
        public GameObject InfoButton;

        /// <summary>
        /// Written by UpdateExtend and read by OnBtn, which chooses between extending and going
        /// back to the list view.
        /// </summary>
        private bool isExtendable = true;     // 拡張のマテリアル足らない場合、判定
        private string warehouseId;
        private Model.WarehouseModel warehouseModel;
        private Data.WarehouseData warehouseData;
        /// <summary>
        /// The setting row for the current level; its Capacity plus expanded is the shown capacity,
        /// and its material lists drive UpdateExtend and Extend.
        /// </summary>
        private Data.WarehouseSettingData settingData;
        /// <summary>
        /// The row for the next level; when it is null, the warehouse counts as fully upgraded and
        /// the extend button is disabled.
        /// </summary>
        private Data.WarehouseSettingData nextSettingData;
        private List<Struct.DataInfo> storage;
        /// <summary>
        /// Extra capacity from the user's WarehouseExpand map, added to the base capacity of the
        /// level; 0 when the warehouse has no entry.
        /// </summary>
        private int expanded;  // 拡張したら、

        /// <summary>
        /// Set only in ShowExtendOnly; when it is true, the max-level branch of UpdateExtend still
        /// fills in the material slots.
        /// </summary>
        private bool isShowExtendOnly; // 拡張専用画面か判定
        /// <summary>
        /// Found on the first ShowAsync from the children of items, then cached for later openings.
        /// </summary>
        private UIScrollView scrollView;

        //  倉庫を開く
        public void Show(string warehouseId)
        {
            // OnCloseUI removes each handler once, so every Show is expected to be paired with one
            // close.
            GameEvent.GameEvent.ItemEarn += this.OnItemEarn;
            GameEvent.GameEvent.ItemSpend += this.OnItemSpend;

            // Every opening starts in the list view, which is the view OnBtn switches away from.
            items.SetActive(true);
            materials.SetActive(false);
            labelExtend.gameObject.SetActive(false);

            if (labelExtendInfo != null)
            {
                labelExtendInfo.gameObject.SetActive(false);
            }

            if (InfoButton != null)
            {
                InfoButton.SetActive(false);
            }
            
            // Must come before ShowAsync, which reads warehouseData to filter the items.
            this.SetStorageInfo(warehouseId);
            
            StartCoroutine(this.ShowAsync());
        }

        // 拡張専用表示
        public void ShowExtendOnly(string warehouseId)
        {
            GameEvent.GameEvent.ItemEarn += this.OnItemEarn;
            GameEvent.GameEvent.ItemSpend += this.OnItemSpend;

            items.SetActive(true);
            materials.SetActive(false);
            labelExtend.gameObject.SetActive(false);

            if (labelExtendInfo != null)
            {
                labelExtendInfo.gameObject.SetActive(false);
            }

            if (InfoButton != null)
            {
                InfoButton.SetActive(false);
            }

            // 拡張専用画面か判定
            isShowExtendOnly = true;

            // SetStorageInfo already calls UpdateExtend, but only once the window is active; this
            // second call fills the materials before the view switches.
            this.SetStorageInfo(warehouseId);
            this.UpdateExtend();
            // Because items was just activated, OnBtn takes its switch-to-materials branch here
            // and does not extend.
            this.OnBtn();
        }

        // 倉庫を開く
        private IEnumerator ShowAsync()
        {
            if (storage == null)
            {
                storage = new List<Struct.DataInfo>();
            }
            // The list is reused across openings, so entries from the previous warehouse are
            // removed first.
            storage.Clear();

            foreach (var item in Data.ConstData.Instance.Item)
            {
                if (!warehouseData.ContainableItemTypes.Contains(item.Value.Type))
                {
                    continue;
                }

                string id = item.Key;
                int cout = Farm.User.Instance.GetItemCount(id);

                // 拡張素材アイテムは、ユーザーが倉庫に持っている場合のみ表示する
                if (item.Value.Type == Types.ItemType.StorageExpansionMaterial || item.Value.Type == Types.ItemType.LandExpansionMaterial || item.Value.Type == Types.ItemType.Logging)
                {
                    // These material types appear only if the warehouse under Define.StorageId has
                    // a key for the id, whichever warehouse this window shows.
                    if (Farm.User.Instance.Warehouse[Define.StorageId].Storage.ContainsKey(id) == false)
                    {
                        continue;
                    }
                }
                else if (cout <= 0 &&
                    Farm.User.Instance.Info.Level < item.Value.UnlockLevel)
                {
                    // Any other item is hidden only when the user holds none of it and is below
                    // its unlock level, so held items always show and unlocked items show even at
                    // zero.
                    continue;
                }

                storage.Add(new Struct.DataInfo
                {
                    ObjectType = Types.ObjectType.Item,
                    DataId = id,
                    Count = cout
                });
            }

            // Descending by count; ties have no fixed order because List.Sort is not stable.
            storage.Sort((x, y) =>
            {
                if (x.Count > y.Count)
                {
                    return -1;
                }
                else if (x.Count < y.Count)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });

            //  トップに素材一覧を見せたかった
            yield return null;

            // Slots are created in sorted order, so grid child i always shows storage[i], which
            // UpdateItem relies on.
            for (int index = 0, count = storage.Count; index < count; index++)
            {
                //  スロットの生成
                GameObject slotObject = NGUITools.AddChild(this.Grid.gameObject, this.SlotPrefab);
                slotObject.SetActive(true);

                //　スロット情報
                var itemSlot = slotObject.GetComponent<Slot.RoadSideItemSlot>();
                itemSlot.SetItemSlot(index, storage[index], 0.8f);
            }

            this.Grid.Reposition();

            //  上でRepositionせずにこっちでやると、スクロール位置が変わってしまう。
            yield return null;

            // The scroll view is reset only after the grid has been repositioned and a frame has
            // passed.
            if (null == this.scrollView)
            {
                this.scrollView = this.items.GetComponentInChildren<UIScrollView>();
            }

            if (null != this.scrollView)
            {
                this.scrollView.ResetPosition();
            }

            //拡張情報読み込み
            UpdateExtend();

            // UpdateExtend runs at the end of the build, so the material view reflects the
            // holdings at that point.
            Sound.SoundManager.Instance.PlaySound(@"tap_qltonhouse_storage.ogg", Sound.SoundType.E_EFFECT_TYPE);
        }

        //  購入ボタンカラーの配色変更
        private void UpdateBtnLabel(bool Chek)
        {
            // Changes only the outline colour of the button label; the button's enabled state is
            // set separately by callers.
            if (Chek)    
            {
                if (this.labelBtn != null)
                {
                    this.labelBtn.effectColor = Util.ConstButtonColor.labelOutlineEnabledGreen;    // 色取得
                }
            }
            else
            {
                if (this.labelBtn != null)
                {
                    this.labelBtn.effectColor = Util.ConstButtonColor.labelOutlineDisabledGreen;   // 色取得
                }
            }
        }

        private void SetStorageInfo(string warehouseId)
        {
            this.warehouseId = warehouseId;
            this.warehouseModel = Farm.User.Instance.Warehouse[warehouseId];
            this.warehouseData = Data.ConstData.Instance.Warehouse[warehouseId];
            // Both rows are matched by facility id and level; Find returns null when no row exists
            // for that level.
            this.settingData = Data.ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == this.warehouseModel.Level);
            this.nextSettingData = Data.ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == this.warehouseModel.Level + 1);
            // The button is enabled only when a next-level row exists; UpdateExtend can later
            // disable it again for the level cap or missing materials.
            this.btnExtend.isEnabled = !(null == this.nextSettingData);

            UpdateBtnLabel(!(null == this.nextSettingData));   // 色をつけるボタン

            this.expanded = 0;// 既に拡張済みのサイズ
            if (Farm.User.Instance.WarehouseExpand != null && Farm.User.Instance.WarehouseExpand.ContainsKey(warehouseId))
            {
                this.expanded = Farm.User.Instance.WarehouseExpand[warehouseId];
            }
            
            // Does nothing while the window's GameObject is inactive, because of the guard at the
            // top of UpdateExtend.
            UpdateExtend();  //拡張情報の出し分け
            
            int totalCount = this.warehouseModel.GetTotalCount();
            // With a base Capacity of 100, expanded at 20 and 60 stored, the label shows 60/120
            // and the slider targets 0.5.
            int capacity = this.settingData.Capacity + this.expanded;

            this.labelStorage.text = L.Format (string.Format("Warehouse.{0}", warehouseId), totalCount, capacity);

            float value = (float)totalCount / (float)capacity;
            // The slider starts within 0.1 of the ratio and bounces to it over 1.2 seconds.
            this.slider.value = UnityEngine.Random.Range(value - 0.1f, value + 0.1f);
            HOTween.To(this.slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);
        }

        public override void OnBackBtn()
        {
            this.Close();
        }

        public override void OnCloseUI()
        {
            GameEvent.GameEvent.ItemEarn -= this.OnItemEarn;
            GameEvent.GameEvent.ItemSpend -= this.OnItemSpend;
            // Both tooltips can be left open by OnSelectItem, so they are hidden when the window
            // closes.
            FloatingUI.FloatingUI.Instance.tooltipShop.gameObject.SetActive(false);
            FloatingUI.FloatingUI.Instance.tooltip.Hide();

            // Destroy is deferred to the end of the frame, so the child count stays fixed and
            // every slot is removed.
            for (int i = 0; i < this.Grid.transform.childCount; i++)
            {
                GameObject.Destroy(this.Grid.transform.GetChild(i).gameObject);
            }
        }

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        // アイテムを手に入れた時
        private void OnItemEarn(object sender, GameEvent.ItemEventArgs e)
        {
            // The item events are static, so a handler can fire after this component is destroyed;
            // Unity's overloaded equality makes this == null true in that case.
            if ((this == null) || (this.gameObject == null) || !this.gameObject.activeSelf)
            {
                return;
            }

            this.UpdateExtend();
        }

        // アイテムを消費した時
        private void OnItemSpend(object sender, GameEvent.ItemEventArgs e)
        {
            if ((this == null) || (this.gameObject == null) || !this.gameObject.activeSelf)
            {
                return;
            }

            // Lowers the first matching entry in place, so that UpdateItem can redraw its slot
            // with the new count.
            if (this.storage != null)
            {
                foreach( var inventory in this.storage )
                {
                    if( inventory.DataId == e.DataId )
                    {
                        inventory.Count -= e.Count;
                        break;
                    }
                }
            }
            
            this.UpdateItem();
            // Spending can take away upgrade materials, so whether the warehouse can be extended
            // is checked again.
            this.UpdateExtend();
        }

        //  アイテム
        private void UpdateItem()
        {
            // メニューを開いてなければ処理はしない
            if (!this.gameObject.activeSelf)
            {
                // This guard also keeps slots from being refreshed while storage might be stale or
                // not yet built.
                return;
            }

            if (this.Grid != null)
            {
                for (int i = 0; i < this.Grid.transform.childCount; i++)
                {
                    var itemSlot = this.Grid.transform.GetChild(i).GetComponent<Slot.RoadSideItemSlot>();
                    if( itemSlot != null )
                    {
                        // Pairs grid child i with storage[i], which depends on the grid having
                        // been built from the same list.
                        itemSlot.SetItemSlot(i, this.storage[i], 0.8f);
                    }
                }
            }

            // Each reference is checked because this method is reached from event handlers, where
            // the window may be half set up.
            if ((this.warehouseModel != null) && (this.settingData != null) && (this.labelStorage != null) && (this.slider != null))
            {
                int totalCount = this.warehouseModel.GetTotalCount();
                int capacity = this.settingData.Capacity + this.expanded;

                this.labelStorage.text = L.Format (string.Format("Warehouse.{0}", this.warehouseId), totalCount, capacity);

                float value = (float)totalCount / (float)capacity;
                HOTween.To(this.slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);
            }
        }

        private void UpdateExtend()
        {
            // メニューを開いてなければ処理はしない
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            if (this.materials == null)
            {
                // The flow below writes into the children of materials, so nothing is done without
                // it.
                return;
            }

            // A breadcrumb trail: flags for the three references, then numbered checkpoints. If an
            // exception happens after the first steps, the message might read "lb1sd1mt1 1 2 6 7
            // 7", meaning all three references were set and the second material entry was reached.
            string state = string.Format ("lb{0}", this.labelBtn != null ? "1" : "0");

            state += string.Format ("sd{0}", this.settingData != null ? "1" : "0");
            state += string.Format ("mt{0}", this.materials != null ? "1" : "0") + " 1";

            try {

                if (this.labelBtn != null) {
                    this.labelBtn.text = L.Get ("Btn.Extend");
                }

                state += " 2";

                // The level cap comes from the WareHouseLimit setting, read each time so that a
                // changed setting takes effect on the next refresh.
                int limit = Data.SettingData.GetSettingValueAsInteger ("WareHouseLimit", 12);

                if (Farm.User.Instance.Warehouse.ContainsKey (warehouseId) == false) {
                    Log.Logger.Instance.LogErrorFormat ("Storage", "Warehouse {0}", this.warehouseId);

                    return;
                }

                // The max-level branch is taken when there is no next row or the level has reached
                // the cap; at level 12 with a cap of 12, it applies even if a level-13 row exists.
                if ( (this.nextSettingData == null) || (Farm.User.Instance.Warehouse [warehouseId].Level >= limit) ) {

                    if (this.labelBtn != null) {
                        this.labelBtn.text = L.Get ("Btn.MaxLevel");
                    }

                    if (this.btnExtend != null) {
                        this.btnExtend.isEnabled = false;
                    }

                    this.UpdateBtnLabel (false);
                    this.isExtendable = false;

                    // 拡張画面の場合
                    if(this.isShowExtendOnly)
                    {
                        // In the extend-only view, the material slots are still filled so they are
                        // not left blank, but isExtendable stays false.
                        state += " 3";

                        for (int index = 0, count = this.settingData.UpgradeMaterialIds.Count; index < count; index++) {

                            state += " 4";

                            string id = this.settingData.UpgradeMaterialIds [index];

                            // If the count list is shorter than the id list, the surplus ids get
                            // no slot, and the warehouse is marked as not extendable.
                            if (this.settingData.UpgradeMaterialCount.Count <= index) {
                                this.isExtendable = false;
                                continue;
                            }

                            int count_require = this.settingData.UpgradeMaterialCount [index];
                            // materials must have at least as many children as there are material
                            // ids; an out-of-range GetChild throws and is wrapped with the trail
                            // by the catch below.
                            Transform tile = materials.transform.GetChild(index);

                            if (null == tile)
                            {
                                this.isExtendable = false;
                                continue;
                            }

                            Slot.MaterialSlot materialSlot = tile.GetComponent<Slot.MaterialSlot> ();

                            if (null == materialSlot) {
                                this.isExtendable = false;
                                continue;
                            }

                            int count_holding = Farm.User.Instance.GetItemCount (id);

                            materialSlot.Init (id, count_holding, count_require, true);

                            if (this.labelExtend != null) {
                                this.labelExtend.text = L.Get ("NotExtend");
                            }

                            if (this.labelExtendInfo != null) {
                                this.labelExtendInfo.text = L.Get ("ExtendInfo");
                            }

                            isExtendable = false;
                        }

                        state += " 5";
                    
                    }
                    
                } else {
                    
                    // Starts as true, and any material that is missing or short turns it false for
                    // this pass.
                    isExtendable = true;
                    var user = Farm.User.Instance;

                    state += " 6";

                    for (int index = 0, count = this.settingData.UpgradeMaterialIds.Count; index < count; index++)
                    {
                        state += " 7";

                        string id = this.settingData.UpgradeMaterialIds[index];

                        if (this.settingData.UpgradeMaterialCount.Count <= index)
                        {
                            this.isExtendable = false;
                            continue;
                        }

                        int count_require = this.settingData.UpgradeMaterialCount[index];
                        Transform tile = materials.transform.GetChild(index);

                        if ((null == tile))
                        {
                            this.isExtendable = false;
                            continue;
                        }

                        Slot.MaterialSlot materialSlot = tile.GetComponent<Slot.MaterialSlot>();

                        if (null == materialSlot)
                        {
                            this.isExtendable = false;
                            continue;
                        }

                        int count_holding = user.GetItemCount(id);
                        
                        materialSlot.Init(
                            id,
                            count_holding,
                            count_require,
                            false
                            );

                        // For example, 5 required and 3 held makes the warehouse not extendable,
                        // but the slot is still drawn.
                        if (count_require > count_holding)
                        {
                            this.isExtendable = false;
                        }
                       
                    }

                    state += " 8";

                    // Read again from the user, which is the same source SetStorageInfo uses for
                    // expanded.
                    int expandedCount = 0;

                    //　拡張した分
                    if (user.WarehouseExpand.ContainsKey(warehouseId))
                    {
                        expandedCount = user.WarehouseExpand[warehouseId];
                    }

                    if (this.labelExtend != null)
                    {
                        // Shows the capacity after the next upgrade, including the extra; a
                        // next-level Capacity of 150 plus 20 extra shows 170.
                        this.labelExtend.text = L.Format ("ExtendTo", nextSettingData.Capacity + expandedCount);
                    }

                    if (this.labelExtendInfo != null) {
                        this.labelExtendInfo.text = L.Get ("ExtendInfo");
                    }

                    state += " 9";

                    if (this.btnExtend != null)
                    {
                        this.btnExtend.gameObject.SetActive(true);
                    }
                    
                    // The button is disabled only when materials are short and the list view is
                    // hidden; in the list view it stays enabled because pressing it just opens the
                    // materials view.
                    if (isExtendable == false && (this.items == null || this.items.activeSelf == false))
                    {
                        if (this.btnExtend != null)
                        {
                            this.btnExtend.isEnabled = false;
                        }
                        
                        this.UpdateBtnLabel(false);

                    } else {

                        if (this.btnExtend != null) {
                            this.btnExtend.isEnabled = true;
                        }

                        this.UpdateBtnLabel (true);
                    }

                    state += " 10";
                }
            }
            catch (Exception ex) {

                // Rethrows with the breadcrumb trail as the message and the original exception as
                // the inner one.
                throw new Exception( (state), ex);
            }
        }

        /// <summary>
        /// The single button handler: from the list view it shows the materials, and from the
        /// materials view it extends when isExtendable, otherwise it returns to the list.
        /// </summary>
        public void OnBtn()
        {
            //  ボタンは表示する。仕様変更で、「拡張」ボタンの代わりになる。
            btnExtend.gameObject.SetActive(true);

            // 木材切り替え処理
            if (items.activeSelf)
            {
                // 木材に切り替え
                items.SetActive(false);
                materials.SetActive(true);
                labelExtend.gameObject.SetActive(true);
                
                if (labelExtendInfo != null)
                {
                    labelExtendInfo.gameObject.SetActive(true);
                }
                if (InfoButton != null)
                {
                    InfoButton.SetActive(true);
                }

                // Uses the isExtendable value from the last UpdateExtend, so a refresh must
                // already have run before this switch.
                this.btnExtend.isEnabled = this.isExtendable;  // 素材足りてない場合、非有効
                UpdateBtnLabel(this.isExtendable);
            }
            else
            {
                // 拡張処理
                if (isExtendable)
                {
                    // Extend checks the level cap and the materials again, because isExtendable
                    // may be stale.
                    Extend();  // 拡張処理
                }
                else
                {
                    // リストに切り替え
                    items.SetActive(true);
                    materials.SetActive(false);
                    labelExtend.gameObject.SetActive(false);

                    if (labelExtendInfo != null)
                    {
                        labelExtendInfo.gameObject.SetActive(false);
                    }
                    if (InfoButton != null)
                    {
                        InfoButton.SetActive(false);
                    }

                }
            }
        }

        //  Extend
        private void Extend()
        {
            // A warehouse without upgrade material lists cannot be extended, so the method stops
            // here.
            if ((this.warehouseData == null) || (this.settingData.UpgradeMaterialIds == null) || (this.settingData.UpgradeMaterialCount == null))
            {
                return;
            }

            if (Farm.User.Instance.Warehouse.ContainsKey (this.warehouseId) == false) {
                Log.Logger.Instance.LogErrorFormat ("Storage", "Warehouse {0}", this.warehouseId);

                return;
            }

            int limit = Data.SettingData.GetSettingValueAsInteger ("WareHouseLimit", 12);

            // Unlike UpdateExtend, hitting the cap here shows a floating message to the user.
            if (Farm.User.Instance.Warehouse [this.warehouseId].Level >= limit) {
                Screen.FloatingMessage.Create(L.Get("Limit.Extend.Factory"));
                return;
            }

            //  INFO-6225 findなんかで処理したくない。。。。キモイ。。。頼むから。。
            for (int index = 0, count = this.settingData.UpgradeMaterialIds.Count; index < count; index++)
            {
                // Any single short material ends the method silently, with no request sent.
                string id = this.settingData.UpgradeMaterialIds[index];
                int count_require = this.settingData.UpgradeMaterialCount[index];
                int count_holding = Farm.User.Instance.GetItemCount(id);

                if (count_require > count_holding)
                {
                    return;
                }
            }

            // The request runs as a coroutine, so the window stays open until the response
            // arrives.
            StartCoroutine(this.ExtendAsync());
        }

        private IEnumerator ExtendAsync()
        {
            // The row for the level before expansion; its Capacity becomes the "before" value in
            // the result window.
            Data.WarehouseSettingData settingData = Data.ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == this.warehouseId && x.Level == this.warehouseModel.Level );   
            List<Data.CountData> materials = new List<Data.CountData>();
            for (int i = 0, count = settingData.UpgradeMaterialIds.Count; i < count; i++)
            {
                materials.Add(
                    new Data.CountData
                    {
                        DataId = settingData.UpgradeMaterialIds [i],
                        Count = settingData.UpgradeMaterialCount [i]
                    }
                );
            }

            var helper = new Action.ActionHelper <Response.ResponseBase>(
                new GameAction.Warehouse.WarehouseExpandAction(Farm.User.Instance.Context, this.warehouseId) { GameObject = this.gameObject },
                false,
                false
            );
            // Waits until the expansion action completes; the lambda below runs with its response.
            yield return helper.StartCoroutine(
                response => {
                    if (this.warehouseId.Equals (Define.MelvatorHouseId)) {
                        Sound.SoundManager.Instance.PlaySound (@"se081_tap_qlhouse_expand.ogg", Sound.SoundType.E_EFFECT_TYPE);
                    } else {
                        Sound.SoundManager.Instance.PlaySound (@"se079_tap_storege_expand.ogg", Sound.SoundType.E_EFFECT_TYPE);
                    }

                    // Reloads the model, setting rows, extra capacity, label and slider for the
                    // warehouse after the expansion.
                    SetStorageInfo(warehouseId);

                    // Only the first placed facility whose DataId equals the warehouse id is
                    // updated, because of the break below.
                    foreach (KeyValuePair<string, Model.FacilityModel> kv in Farm.User.Instance.Facility)
                    {
                        if (kv.Value.DataId == this.warehouseId)
                        {
                            if(Farm.Farm.Instance.Terrain.Facilities.ContainsKey(kv.Key))
                            {
                                Farm.Facility facility = Farm.Farm.Instance.Terrain.Facilities[kv.Key];
                                if (null != facility)
                                {
                                    facility.UpdateModel(kv.Value);
                                }
                            }

                            // The dust effect, the delayed upgrade and the Melvator interaction
                            // are skipped while the user is visiting another farm.
                            if (!Farm.User.Instance.IsVisiting)
                            {
                                Effect.Effect.Create("FacilityDustLarge.prefab", Farm.Coordinate.CalcStructPosition(kv.Value.Col, kv.Value.Row, 3, 3));

                                Farm.Farm.Instance.StartCoroutine(Farm.Farm.Instance.UpgradeFacilityDelay(kv.Key, 1F));
                                Farm.Farm.Instance.MelvatorManager.InteractMelvatorWithUpgradeFacility(kv.Key);
                            }

                            break;
                        }
                    }

                    //  ステータスを拡張した数値(キャパ)にして、ウィンドウを開く。
                    Data.WarehouseSettingData nextSettingData = Data.ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == this.warehouseId && x.Level == this.warehouseModel.Level );
                    // This Find uses the model reloaded by SetStorageInfo, so when the level has
                    // risen, the result window gets the old capacity and the new one, for example
                    // 100 and 150.
                    if (null != nextSettingData)
                    {
                        WarehouseExtendResultUI win = UIManager.Instance.Open<WarehouseExtendResultUI>();

                        if (null != win)
                        {
                            win.Init (this.warehouseId, settingData.Capacity, nextSettingData.Capacity);
                        }
                    }

                    // The storage window closes after the result window has been opened.
                    this.Close();

                    // Returns true from the response callback once all of this handling has
                    // finished.
                    return true;
                },
                null,
                false
            );
        }

        public void OnBuy(GameObject go)
        {
            UISprite sprite = go.GetComponent<UISprite>();
            if (sprite != null)
            {
                string itemId = sprite.spriteName;
                // Buys enough units to reach a count equal to the warehouse level; at level 4 with
                // 1 held, it buys 3, and totalPrice is three times the item's InstantCash.
                int itemCount = warehouseModel.Level - Farm.User.Instance.GetItemCount(itemId);
                int totalPrice = 0;
                totalPrice =  (Data.ConstData.Instance.Item[itemId].InstantCash) * itemCount;

                // お金が足りない時
                if (!Farm.User.Instance.CheckCurrency("10200000", totalPrice))
                {
                    // If the user cannot afford it, the cash shop opens and this window closes.
                    CashShopUI.OpenCashShop(null, "warehouse_upgrade_item");
                    this.Close();
                    return;
                }

                small.BuyResourceUI buyResource = UIManager.Instance.Open<small.BuyResourceUI>();
                if (buyResource != null)
                {
                    buyResource.Show(itemId, itemCount, "Storage");
                    // Passes SetStorageInfo as the callback, so the window refreshes for this
                    // warehouse after the purchase.
                    buyResource.SetInfo(warehouseId, SetStorageInfo);
                }

            }
        }

        //  アイテムを押すと、その上に売却ツールチップを出す（スプライト名がアイテムID）
        public void OnSelectItem(GameObject go)
        {
            // The sprite name is used as the item id; the plain tooltip is emptied, and the shop
            // tooltip is anchored to this window for that item.
            UISprite sprite = go.GetComponent<UISprite>();
            if (sprite != null)
            {
                var floating = FloatingUI.FloatingUI.Instance;
                floating.tooltip.ShowText(go, string.Empty, string.Empty);
                floating.tooltipShop.gameObject.SetActive(true);
                floating.tooltipShop.Show(this.gameObject, sprite.spriteName);
            }
        }

        /**
         * 拡張マテリアル情報画面を開く
         */
        public void OpenExtendMaterialInfoUI()
        {
            // Closes this window before opening the material info window.
            this.Close();

            UI.UIManager.Instance.Open<ExtendMaterialInfoUI>();
        }

    }
}
