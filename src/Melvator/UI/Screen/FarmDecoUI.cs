/*
 * Lists the decorations the player holds in storage, filtered by warehouse tab, sub-type or gacha,
 * and tracks newly earned decos per tab. Start subscribes to static game events and OnDestroy
 * removes the same handlers. FindItems rebuilds the shared items id list from the user's stored
 * facilities and sorts it, then refreshes the new-count badges. RefreshListRender then pushes
 * items.Count into whichever list view is active. decoJustGot maps a tab index to the ids earned
 * there and not yet cleared, and it feeds both the per-tab badges and the BottomUI total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 農場画面のカフェUI.
    /// </summary>
    public class FarmDecoUI : FarmShopUI
    {
        // ＵＩオブジェクトへの参照.

        /// <summary>
        /// 未設置品切れＢＯＸ.
        /// </summary>
        public UIWidget NullDecoBox;

        /// <summary>
        /// ガチャボタン.
        /// </summary>
        public UIButton GachaBtn;

        /// <summary>
        /// タブラベル.
        /// </summary>
        public UILabel DecoTabLabel;

        /// <summary>
        /// 購入できない時に表示されるラベル.
        /// </summary>
        public GameObject DisableShowLabel;

        /// <summary>
        /// 設置しているデコレーションがあるか.
        /// </summary>
        private bool IsExistDeco;

        /// <summary>
        /// The new deco.
        /// </summary>
        private List<string> newDeco = new List<string>();

        /// <summary>
        /// The deco just got.
        /// </summary>
        private Dictionary<int, List<string>> decoJustGot = new Dictionary<int, List<string>>();

        /// <summary>
        /// デコレーションタブ.
        /// </summary>
        private readonly int decoTab = 3;

        /// <summary>
        /// 使用可能デコレーションタブ.
        /// </summary>
        private readonly int useDecoTab = 2;

        /// <summary>
        /// サブタイプの表示順.
        /// </summary>
        private readonly List<DecoType> subTypeOrder = new List<DecoType> { DecoType.Table, DecoType.Chair, DecoType.Shelf, DecoType.Road, DecoType.Fence, DecoType.Flower, DecoType.Tree, DecoType.Bed, DecoType.Waterpool, DecoType.Etc, DecoType.Landmark, DecoType.Floor, DecoType.Lamp, DecoType.Topiary };

        //# ---------------------------------------------------------------------
        // パブリック.

        /// <summary>
        /// 開始.
        /// </summary>
        protected void Start()
        {
            // Handlers are attached to static events here and detached in OnDestroy. Without the
            // detach, the events would keep calling into a destroyed UI.
            GameEvent.GameEvent.FacilityAdded += FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved += FacilityRemoved;
            GameEvent.GameEvent.Level += OnLevel;
            GameEvent.GameEvent.DecoEarn += OnDecoEarn;
            isShop = false;
        }

        /// <summary>
        /// 破棄.
        /// </summary>
        protected void OnDestroy()
        {
            // イベント登録の解除.
            GameEvent.GameEvent.FacilityAdded -= FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved -= FacilityRemoved;
            GameEvent.GameEvent.Level -= OnLevel;
            GameEvent.GameEvent.DecoEarn -= OnDecoEarn;
        }

        /// <summary>
        /// 購入可能商品の配置換え.レベル変化時に呼び出される.
        /// </summary>
        /// <param name="sender">送信元オブジェクト.</param>
        /// <param name="e">レベルイベントの引数.</param>
        protected override void OnLevel(object sender, LevelEventArgs e)
        {
            // Only a positive level change rebuilds the items; other level events are ignored.
            if (0 < e.LevelUp)
            {
                UpdateItem();
            }
        }

        /// <summary>
        /// アイテム情報を更新する.
        /// </summary>
        private void UpdateItem()
        {
            // Only re-collects items and badges. The list view is not redrawn here.
            FindItems();
        }

        /// <summary>
        /// ガチャボタンを押した時.
        /// </summary>
        public void OnClickGachaBtn()
        {
            int GachaLevel = CommonHelper.GetUnlockLevel(Define.GachaId);
            // For example, with an unlock level of 10, a level-9 player gets an alert naming level
            // 10 instead of the gacha screen.
            if ((int)User.Instance.Info.Level >= GachaLevel)
            {
                UIManager.Instance.Open<Melvator.UI.Large.GachaUI>();
            }
            else
            {
                Melvator.UI.small.AlertUI alert =
                    UIManager.Instance.Open<Melvator.UI.small.AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Format("UnlockUseAtLevel", GachaLevel));
                }
            }
        }

        //# ---------------------------------------------------------------------
        // プライベート.

        /// <summary>
        /// リスト表示を更新する.
        /// </summary>
        public override void RefreshListRender(bool reposition)
        {
            // Everything starts hidden and is then re-shown by case. With no stored decos at all,
            // the empty box and dimmed tabs are shown. When decos exist but none match this tab,
            // DecoTabLabel is shown. Otherwise only the list is shown.
            TabState(false);
            DecoTabLabel.gameObject.SetActive(false);
            if (null != TabStateLabel)
            {
                TabStateLabel.gameObject.SetActive(false);
            }

            if (!IsExistDeco)
            {
                TabState(true);
            }
            else if (0 == items.Count)
            {
                DecoTabLabel.gameObject.SetActive(true);
                
                if (null != TabStateLabel)
                {
                    TabStateLabel.gameObject.SetActive(true);
                }
            }
            
            // Only one view is updated; the main list wins when both are active.
            if (null != list && list.gameObject.activeSelf)
            {
                list.UpdateData(items.Count, reposition);
            }
            else if (null != ListSubType && ListSubType.gameObject.activeSelf)
            {
                ListSubType.UpdateData(items.Count, reposition);
            }
        }

        /// <summary>
        /// タブ状態設定.次に追加有無のインターフェイスも用意する.
        /// </summary>
        /// <param name="Check">If set to <c>true</c> check.</param>
        public void TabState(bool Check)
        {
            NullDecoBox.gameObject.SetActive(Check);
            DisableShowLabel.SetActive(Check);
            // Tabs drop to alpha 127 when storage is empty and stay at 255 otherwise. The overload
            // receives the inverse flag.
            int Alpha = Check ? 127 : 255;
            for (int cnt = 0; cnt < tabs.Count; ++cnt)
            {
                TabState(!Check, cnt, new Color32(255, 255, 255, (byte)(Alpha)));
            }

            // Runs after the SetActive above, so edit mode overrides the empty box even when
            // storage is empty.
            if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                // デコの編集が終っていない
                NullDecoBox.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// アイテム情報を収集する.
        /// </summary>
        protected override void FindItems()
        {
            // Tab 8 shows the installed-deco count. The DP container appears only on tab 0, the
            // deco tab (3), the usable-deco tab (2) and the gacha tab.
            BottomUI.EnableDecoInstalledCount(true, CurrentTab == 8);
            BottomUI.EnableMelvatorInstalledCount(false);
            BottomUI.SetActiveDPContainer(CurrentTab == 0 || CurrentTab == decoTab || CurrentTab == useDecoTab || CurrentTab == GachaTab);

            IsExistDeco = false;
            items.Clear();
            newDeco.Clear();
            long Now = Timer.GetTimestamp();
            // 新着デコ表示時間.
            int ShowTime = SettingData.GetSettingValueAsInteger("NewDecoShowTime", 86400);
            bool IsAll = CurrentTab == 0;    // すべて表示するか.

            // Must run before the gacha filter below, because it creates the CurrentSubType entry
            // for a tab's first visit, starting at 0.
            ArrangeSubTypeList();

            // ガチャID取得.
            HashSet<string> gachaItemIds = new HashSet<string>();
            if (CurrentTab == GachaTab)
            {
                foreach (KeyValuePair<string, GachaItemData> item in ConstData.Instance.GachaItem)
                {
                    if (item.Value == null || gachaItemIds.Contains(item.Value.DataId))
                    {
                        continue;
                    }

                    // Sub-type 0 accepts every gacha. A positive sub-type keeps only items whose
                    // GachaId equals that number as text.
                    if (!CurrentSubType.ContainsKey(CurrentTab)
                        || (CurrentSubType[CurrentTab] > 0
                        && item.Value.GachaId != CurrentSubType[CurrentTab].ToString()))
                    {
                        continue;
                    }

                    gachaItemIds.Add(item.Value.DataId);
                }
            }
            
            List<ItemSort> itemList = new List<ItemSort>();
            HashSet<string> addedItems = new HashSet<string>();
            
            foreach (KeyValuePair<string, Model.FacilityModel> kv in User.Instance.Facility)
            {
                if (!kv.Value.IsStored ||
                    !ConstData.Instance.Facility.ContainsKey(kv.Value.DataId))
                {
                    continue;
                }
                
                FacilityData data = ConstData.Instance.Facility[kv.Value.DataId];
                // Keeps entries that are either decorations or second-track factories.
                if (FacilityType.Deco != data.Type
                    && FactoryTrackType.Second != data.Track)
                {
                    continue;
                }
                
                // Set for any stored deco before the tab filters. This lets RefreshListRender tell
                // "nothing stored" from "nothing in this tab".
                IsExistDeco = true;
                // For example, with Now = 1000000 and CreateAt = 950000, OverTime is 50000, which
                // counts as new under the default of 86400.
                long OverTime = (int)Now - kv.Value.CreateAt;
                // On tab 0 only recently added decos pass; older ones are skipped there but pass
                // this check on every other tab.
                if (OverTime <= ShowTime
                    && !newDeco.Contains(kv.Value.DataId))
                {
                    // 新しく追加したデコレーション.
                    newDeco.Add(kv.Value.DataId);
                } 
                else if (IsAll)
                {
                    continue;
                }
                
                if(CurrentTab == GachaTab)
                {
                    if (!gachaItemIds.Contains(kv.Value.DataId))
                    {
                        continue;
                    }
                }
                else 
                {
                    // Tab 0 skips the warehouse check. Other tabs must match the deco's
                    // DecoWarehouseType exactly.
                    if (0 < CurrentTab && data.DecoWarehouseType != CurrentTab)
                    {
                        continue;   // 選択タブ以外は表示しない.
                    }

                    if (HasSubTypes() && !IsCurrentSubType(data.DecoType))
                    {
                        continue;
                    }
                }
                
                // Several stored copies of one DataId collapse into a single row.
                if (addedItems.Contains(kv.Value.DataId))
                {
                    continue;   // 一つのデコアイテムのみ登録する.
                }
                
                // The default is 60 in Cash. Rare and SRare get the largest prices, so an
                // ascending price sort puts them after ordinary Cash items, unless sales data
                // replaces the price below.
                ItemSort newItem = new ItemSort() {
                    ItemId = kv.Value.DataId,
                    Type = CurrencyType.Cash,
                    Rank = (int)data.Rank,
                    Price = 60
                };

                if (data.Rank == Deco_Rank.Rare)
                {
                    newItem.Price = Int32.MaxValue - 1;
                }
                else if (data.Rank == Deco_Rank.SRare)
                {
                    newItem.Price = Int32.MaxValue;
                }

                SalesInformationData SalesInformation =
                    ConstData.Instance.SalesInformation.Find(x => x.ObjectId == newItem.ItemId);
                // Only the first PriceInfo entry is used, for both currency and price.
                if (SalesInformation != null && SalesInformation.PriceInfo != null
                    && SalesInformation.PriceInfo.Count > 0)
                {
                    newItem.Type = SalesInformation.PriceInfo[0].Currency;
                    newItem.Price = SalesInformation.PriceInfo[0].Price;
                }

                itemList.Add(newItem);
                addedItems.Add(kv.Value.DataId);
            }

            this.SortItems(itemList);

            for (int i = 0; i < itemList.Count; ++i)
            {
                items.Add(itemList[i].ItemId);
            }

            // 新着を表示する.
            this.ShowNewCountLabel();
        }

        private void SortItems(List<ItemSort> itemList)
        {
            itemList.Sort(
                delegate(ItemSort x, ItemSort y)
                {
                    switch (CurrentSortType)
                    {
                        case SortType.Default:
                            // The default sort orders by rank, highest first.
                            return y.Rank.CompareTo(x.Rank);
                        case SortType.PriceIncr:
                        case SortType.PriceDecr:
                            // 通貨タイプと価格の順で整列する.
                            if (x.Type == y.Type)
                            {
                                // Within one currency the order is price ascending, with ties
                                // broken by rank ascending.
                                if (x.Price == y.Price)
                                {
                                    return x.Rank.CompareTo(y.Rank);
                                }
                                else
                                {
                                    return x.Price.CompareTo(y.Price);
                                }
                            }
                            else
                            {
                                // Across currencies, GameMoney goes first and Cash goes last, with
                                // any other currency in between. For example, GameMoney against
                                // Cash returns -1, so GameMoney leads.
                                if (x.Type == CurrencyType.Cash)
                                {
                                    return 1;   // APをgmより上位にするので.
                                }
                                else if (x.Type == CurrencyType.GameMoney)
                                {
                                    return -1;  // gmはapにより下位.
                                }
                                else
                                {
                                    return y.Type == CurrencyType.Cash ? -1 : 1;
                                }
                            }
                    }

                    return -1;
                });

            if (CurrentSortType == SortType.PriceDecr)
            {
                // Descending order reverses the whole ascending result, so the currency grouping
                // and rank tie-breaks are reversed too.
                itemList.Reverse(0, itemList.Count);
            }
        }

        /// <summary>
        /// Arranges the sub type list.
        /// </summary>
        private void ArrangeSubTypeList()
        {
            bool hasSubTypes = HasSubTypes() || CurrentTab == GachaTab;
            // The sub-type list is built once per tab and then cached. Later visits keep both the
            // list and the selected sub-type.
            if (!hasSubTypes || decoTypesInTab.ContainsKey(CurrentTab))
            {
                return;
            }

            List<int> types = new List<int>();
            types.Add(0);   // 表示のみのためサブタブ分は登録しない.
            // The list is stored before it is filled. Because the dictionary holds the same list,
            // the additions below appear in the cache.
            decoTypesInTab[CurrentTab] = types;
            CurrentSubType[CurrentTab] = 0;
            
            if (CurrentTab == GachaTab)
            {
                foreach (KeyValuePair<string, GachaData> kv in ConstData.Instance.Gacha)
                {
                    int id;
                    // Gacha keys that are not integers are skipped. The remaining ids follow 0 in
                    // ascending numeric order.
                    if (!int.TryParse(kv.Key, out id) || types.Contains(id))
                    {
                        continue;
                    }
                    
                    types.Add(id);
                }
                
                types.Sort(delegate(int x, int y) {
                    return x.CompareTo(y);
                });
            }
            else
            {
                foreach (KeyValuePair<string, Data.FacilityData> kv in ConstData.Instance.Facility)
                {
                    Data.FacilityData item = kv.Value;
                    // Collects each DecoType used by deco facilities in this warehouse tab, each
                    // type once.
                    if (item == null || item.Type != Types.FacilityType.Deco ||
                        item.DecoWarehouseType != CurrentTab ||
                        types.Contains((int)item.DecoType))
                    {
                        continue;
                    }
                    
                    types.Add((int)item.DecoType);
                }
                
                types.Sort(delegate(int x, int y) {
                    // Types missing from subTypeOrder get index -1 and sort ahead of the listed
                    // ones.
                    int iX = subTypeOrder.IndexOf((DecoType)x);
                    int iY = subTypeOrder.IndexOf((DecoType)y);
                    if (iX < iY)
                    {
                        return -1;
                    }
                    else if (iX > iY)
                    {
                        return 1;
                    }
                    
                    return 0;
                });
            }
        }

        /// <summary>
        /// Inits the slot.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="index">Index.</param>
        protected override void InitSlot(ScrollListItem item, int index)
        {
            FarmShopSlot slot = item as FarmShopSlot;
            slot.ShowStored(items[index]);
            // The separator shows on every row but the last. With 3 items, index 2 gives 2 > 2,
            // which is false, so it is hidden.
            slot.separateLine.gameObject.SetActive(items.Count - 1 > index);
        }

        /// <summary>
        /// 新着を削除する.
        /// </summary>
        /// <param name="dataId">データ ID.</param>
        public void ClearTabNewCount(string dataId)
        {
            // Removes the id from every tab's list. Only the lists are changed, not the
            // dictionary, so changing them during enumeration is allowed. Badges and the BottomUI
            // total are left untouched.
            foreach (KeyValuePair<int, List<string>> kv in decoJustGot)
            {
                if (kv.Value.Contains(dataId))
                {
                    kv.Value.Remove(dataId);
                }
            }
        }

        /// <summary>
        /// 新着を削除する.
        /// </summary>
        public override void ClearCurrentTabNewCount()
        {
            if (!decoJustGot.ContainsKey(CurrentTab))
            {
                return;
            }
            
            List<string> just = decoJustGot[CurrentTab];
            LabelNewCount[CurrentTab].gameObject.SetActive(false);
            // The count is read before Clear, so BottomUI is reduced by the number actually
            // discarded.
            BottomUI.ChangeNewCountDeco(-just.Count);   // 新着を減らす.
            just.Clear();
        }

        /// <summary>
        /// 新着数を表示する.
        /// </summary>
        private void ShowNewCountLabel()
        {
            int totalCount = 0;
            
            for (int i = 0; i < tabs.Count; ++i)
            {
                // Tabs with no entry keep whatever badge state they already had.
                if (!decoJustGot.ContainsKey(i))
                {
                    continue;
                }
                
                int count = decoJustGot[i].Count;
                totalCount += count;
                
                LabelNewCount[i].gameObject.SetActive(count > 0);
                if (count > 0)
                {
                    LabelNewCount[i].text = count.ToString();
                    // The background width is picked by digit count. For example, "5" uses
                    // newCountBgSize[0] and "12" uses newCountBgSize[1].
                    BgNewCount[i].width = newCountBgSize[LabelNewCount[i].text.Length - 1];
                }
            }
            
            BottomUI.SetNewCountDeco(totalCount);
        }

        /// <summary>
        /// Raises the deco earn event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event.</param>
        private void OnDecoEarn(object sender, CommonEventArgs e)
        {
            // Indexed directly, so the earned DataId must exist in the facility data. Its
            // DecoWarehouseType is used as the tab index.
            FacilityData data = ConstData.Instance.Facility[e.DataId];
            
            // タブ新着.
            if (!decoJustGot.ContainsKey(data.DecoWarehouseType))
            {
                decoJustGot.Add(data.DecoWarehouseType, new List<string>());
            }
            
            // An id earned again while still new is not counted twice.
            if (!decoJustGot[data.DecoWarehouseType].Contains(e.DataId))
            {
                decoJustGot[data.DecoWarehouseType].Add(e.DataId);
            }
            
            // After recording, the view switches to tab 0.
            this.SelectTabIndex(0);
        }

        /// <summary>
        /// サブタブを持つか.
        /// </summary>
        /// <returns>サブタブを持つならtrue.</returns>
        protected override bool HasSubTypes()
        {
            // The gacha tab has sub-types too, but ArrangeSubTypeList checks it separately.
            return CurrentTab == 2 || CurrentTab == 3 || CurrentTab == 5 || CurrentTab == 7;
        }

        /// <summary>
        /// 新着デコかどうか.
        /// </summary>
        /// <returns><c>true</c> if the deco is new; otherwise, <c>false</c>.</returns>
        public bool IsNewDeco(string decoId, bool isRemove = false)
        {
            for (int i = 0; i < tabs.Count; ++i)
            {
                if (!decoJustGot.ContainsKey(i) || decoJustGot[i] == null)
                {
                    continue;
                }
                
                // Stops at the first tab that holds the id. With isRemove, only that tab's entry
                // is removed, and the BottomUI total stays stale until UpdateNewCountDeco runs.
                if (decoJustGot[i].Contains(decoId))
                {
                    if (isRemove)
                    {
                        decoJustGot[i].Remove(decoId);
                    }
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// 追加したデコ数を再度算出する.
        /// </summary>
        public void UpdateNewCountDeco()
        {
            int totalCount = 0;
            
            for (int i = 0; i < tabs.Count; ++i)
            {
                if (!decoJustGot.ContainsKey(i) || decoJustGot[i] == null)
                {
                    continue;
                }

                // Only the BottomUI total is recomputed; per-tab badges are left as they were.
                totalCount += decoJustGot[i].Count;
            }

            BottomUI.SetNewCountDeco(totalCount);
        }

        /// <summary>
        /// Item sort.
        /// </summary>
        private class ItemSort
        {
            /// <summary>
            /// The item identifier.
            /// </summary>
            public string ItemId;
            
            /// <summary>
            /// The rank.
            /// </summary>
            public int Rank;
            
            /// <summary>
            /// The type.
            /// </summary>
            public CurrencyType Type;
            
            /// <summary>
            /// The price.
            /// </summary>
            public int Price;
        }
    }
}
