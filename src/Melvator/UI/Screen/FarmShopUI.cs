/*
 * Fills the shop list for the selected tab. SelectTabIndex marks the tab and picks which of the
 * three scroll lists is visible. CheckItemList then runs FindItems, which fills items with
 * facility ids, and RefreshListRender, which sizes the visible list; InitSlot draws each row when
 * the list asks for it. Tab toggles and the facility add, facility remove and level events all
 * rebuild the list through CheckItemList. CurrentTab is shared by the tab handler, FindItems and
 * the new-count labels.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.GameEvent;
using Melvator.Types;
using Melvator.UI.Slot;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 農場画面のショップUI. タブ(ShopType の順)ごとに売っている施設を一覧に並べる.
    /// 一覧の中身(items)は FindItems が集め, 各行は InitSlot が埋める.
    /// </summary>
    public class FarmShopUI : MonoBehaviour
    {
        /// <summary>
        /// タブボタン. 順番がタブ番号.
        /// </summary>
        public List<UIToggle> tabs = new List<UIToggle>();

        /// <summary>
        /// タブごとの新着数ラベルとその背景.
        /// </summary>
        public List<UILabel> LabelNewCount = new List<UILabel>();
        /// <summary>
        /// Indexed by tab like LabelNewCount.
        /// </summary>
        public List<UISprite> BgNewCount = new List<UISprite>();

        /// <summary>
        /// 普通の一覧, サブタブのあるタブの一覧, 大きい行の一覧(メルベーター).
        /// </summary>
        public ScrollList list;
        /// <summary>
        /// Shown only when the current tab HasSubTypes and the big list is not in use.
        /// </summary>
        public ScrollList ListSubType;
        public ScrollList ListBig;

        /// <summary>
        /// 一覧が空の時に出すラベル.
        /// </summary>
        public UILabel TabStateLabel;

        /// <summary>
        /// When set, FindItems switches its installed-count displays and DP container on or off for
        /// the current tab.
        /// </summary>
        public FarmBottomUI BottomUI;

        /// <summary>
        /// ガチャタブの番号. ガチャタブの無いUIは -1.
        /// </summary>
        public int GachaTab = -1;

        /// <summary>
        /// 一覧に並べる施設ID.
        /// </summary>
        public List<string> items = new List<string>();

        /// <summary>
        /// The index into tabs; SelectTabIndex sets it before it changes the toggles.
        /// </summary>
        public int CurrentTab { get; protected set; }

        /// <summary>
        /// 開いた時に強調して一覧をそこまで動かす施設ID.
        /// </summary>
        public string FocusItemId { get; set; }

        protected SortType CurrentSortType = SortType.Default;

        /// <summary>
        /// タブごとに選んでいるサブタブ(0 は全部).
        /// </summary>
        protected Dictionary<int, int> CurrentSubType = new Dictionary<int, int>();

        /// <summary>
        /// タブごとのサブタブの一覧.
        /// </summary>
        protected Dictionary<int, List<int>> decoTypesInTab = new Dictionary<int, List<int>>();

        /// <summary>
        /// Only when true can the Melvator tab switch to ListBig.
        /// </summary>
        protected bool isShop = true;

        protected readonly List<int> newCountBgSize = new List<int> { 30, 40, 50 };

        /// <summary>
        /// Gives every assigned list InitSlot as its row filler, and hooks each tab toggle so that
        /// turning it on selects that tab.
        /// </summary>
        private void Awake()
        {
            ScrollList[] lists = { list, ListSubType, ListBig };
            for (int i = 0; i < lists.Length; i++)
            {
                if (null != lists[i])
                {
                    lists[i].Init(0, InitSlot);
                }
            }

            for (int i = 0; i < tabs.Count; i++)
            {
                // Copies the loop variable, because the lambda would otherwise capture the single
                // shared i and see its final value.
                int index = i;
                if (null != tabs[i])
                {
                    EventDelegate.Add(tabs[i].onChange, delegate
                    {
                        // onChange also fires when a toggle turns off, and again when
                        // SelectTabIndex sets the values itself; checking value and CurrentTab
                        // keeps each change to at most one SelectTabIndex call.
                        if (tabs[index].value && CurrentTab != index)
                        {
                            SelectTabIndex(index);
                        }
                    });
                }
            }
        }

        private void Start()
        {
            // The events are static, so OnDestroy must remove these handlers, or they would keep
            // being called on a destroyed shop.
            GameEvent.GameEvent.FacilityAdded += FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved += FacilityRemoved;
            GameEvent.GameEvent.Level += OnLevel;
        }

        private void OnDestroy()
        {
            GameEvent.GameEvent.FacilityAdded -= FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved -= FacilityRemoved;
            GameEvent.GameEvent.Level -= OnLevel;
        }

        protected void FacilityAdded(object sender, FacilityEventArgs e)
        {
            // Passes false so the list keeps its scroll position when facilities change.
            CheckItemList(false);
        }

        protected void FacilityRemoved(object sender, FacilityEventArgs e)
        {
            CheckItemList(false);
        }

        /// <summary>
        /// レベルが変わると売れる物が変わるので一覧を作り直す.
        /// </summary>
        protected virtual void OnLevel(object sender, LevelEventArgs e)
        {
            CheckItemList(false);
        }

        public void SelectShopType(ShopType shopType)
        {
            SelectTabIndex((int)shopType);
        }

        /// <summary>
        /// タブを切り替えて一覧を作り直す.
        /// </summary>
        public void SelectTabIndex(int tabIndex)
        {
            // Set first so the onChange handlers fired by the loop below see CurrentTab equal to
            // their index and do nothing.
            CurrentTab = tabIndex;
            for (int i = 0; i < tabs.Count; i++)
            {
                if (null != tabs[i])
                {
                    tabs[i].value = i == tabIndex;
                }
            }

            // Example: selecting the Melvator tab in a shop that has ListBig shows only ListBig; a
            // tab whose HasSubTypes is true shows only ListSubType; any other tab shows list.
            bool isBig = isShop && tabIndex == (int)ShopType.Melvator && null != ListBig;
            bool isSubType = !isBig && HasSubTypes() && null != ListSubType;
            if (null != list)
            {
                list.gameObject.SetActive(!isBig && !isSubType);
            }
            if (null != ListSubType)
            {
                ListSubType.gameObject.SetActive(isSubType);
            }
            if (null != ListBig)
            {
                ListBig.gameObject.SetActive(isBig);
            }

            // Passes true so a new tab starts from the top of its list.
            CheckItemList(true);
            ClearCurrentTabNewCount();
        }

        public void CheckItemList(bool reposition)
        {
            FindItems();
            RefreshListRender(reposition);
        }

        /// <summary>
        /// FocusItemId の行が見えるところまで一覧を動かす.
        /// </summary>
        public void FocusItem()
        {
            if (string.IsNullOrEmpty(FocusItemId))
            {
                return;
            }
            // IndexOf returns -1 when the focused id is not sold on the current tab, and then the
            // list does not move.
            int index = items.IndexOf(FocusItemId);
            ScrollList current = GetCurrentList();
            if (index >= 0 && null != current)
            {
                current.MoveToIndex(index);
            }
        }

        public void HideNewCountAll()
        {
            for (int i = 0; i < LabelNewCount.Count; i++)
            {
                if (null != LabelNewCount[i])
                {
                    LabelNewCount[i].gameObject.SetActive(false);
                }
            }
        }

        public virtual void ClearCurrentTabNewCount()
        {
            // Tabs beyond the label list have no new-count label and are left alone.
            if (CurrentTab < LabelNewCount.Count && null != LabelNewCount[CurrentTab])
            {
                LabelNewCount[CurrentTab].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// タブボタンを押せるか押せないかと色を変える.
        /// </summary>
        public void TabState(bool isEnable, int tabIndex, Color32 color)
        {
            if (tabIndex < 0 || tabIndex >= tabs.Count || null == tabs[tabIndex])
            {
                return;
            }
            // Turns off the toggle component itself as well as the button, so a disabled tab
            // reacts to neither.
            tabs[tabIndex].enabled = isEnable;
            UIButton button = tabs[tabIndex].GetComponent<UIButton>();
            if (null != button)
            {
                button.isEnabled = isEnable;
            }
            UIWidget widget = tabs[tabIndex].GetComponent<UIWidget>();
            if (null != widget)
            {
                widget.color = color;
            }
        }

        /// <summary>
        /// 今のタブで売っている施設を, 販売情報の順に一つずつ集める. レベルが足りない物も鍵付きで並べる.
        /// </summary>
        protected virtual void FindItems()
        {
            if (null != BottomUI)
            {
                // The Deco, UseDeco and RoadFence tabs show the deco counters; the Melvator tab
                // shows the creature count.
                bool isDeco = CurrentTab == (int)ShopType.Deco || CurrentTab == (int)ShopType.UseDeco || CurrentTab == (int)ShopType.RoadFence;
                BottomUI.EnableDecoInstalledCount(isDeco, false);
                BottomUI.EnableMelvatorInstalledCount(CurrentTab == (int)ShopType.Melvator);
                BottomUI.SetActiveDPContainer(isDeco);
            }

            // Rebuilt from nothing on each call, so items only ever holds the current tab's ids.
            items.Clear();
            foreach (SalesInformationData sales in ConstData.Instance.SalesInformation.Values)
            {
                // Skips entries for other tabs and entries whose IsEnable is 0.
                if (null == sales || (int)sales.ShopType != CurrentTab || sales.IsEnable == 0)
                {
                    continue;
                }
                // Keeps the first entry for an id that is listed more than once, and drops ids
                // with no facility data.
                if (items.Contains(sales.ObjectId) || !ConstData.Instance.Facility.ContainsKey(sales.ObjectId))
                {
                    continue;
                }
                items.Add(sales.ObjectId);
            }
        }

        public virtual void RefreshListRender(bool reposition)
        {
            if (null != TabStateLabel)
            {
                // The empty-tab label shows only when items is empty.
                TabStateLabel.gameObject.SetActive(items.Count == 0);
            }
            ScrollList current = GetCurrentList();
            if (null != current)
            {
                // The list is sized to items.Count and asks InitSlot for each row it shows.
                current.UpdateData(items.Count, reposition);
            }
        }

        protected virtual void InitSlot(ScrollListItem item, int index)
        {
            FarmShopSlot slot = item as FarmShopSlot;
            // Rows that are not a FarmShopSlot, or whose index is past items, are left as they
            // are.
            if (null != slot && index < items.Count)
            {
                slot.ShowShop(items[index]);
            }
        }

        protected virtual bool HasSubTypes()
        {
            // With the base value false, ListSubType is never chosen; only a subclass that returns
            // true uses it.
            return false;
        }

        protected bool IsCurrentSubType(DecoType decoType)
        {
            int subType;
            // True when the tab has no saved sub-tab, when the saved sub-tab is 0, or when it
            // equals decoType; with CurrentSubType[2] = 3 on tab 2, only DecoType 3 passes.
            return !CurrentSubType.TryGetValue(CurrentTab, out subType) || subType == 0 || subType == (int)decoType;
        }

        /// <summary>
        /// Checks in this order, ListBig, then ListSubType, then list, so the result matches what
        /// SelectTabIndex made visible.
        /// </summary>
        private ScrollList GetCurrentList()
        {
            if (null != ListBig && ListBig.gameObject.activeSelf)
            {
                return ListBig;
            }
            if (null != ListSubType && ListSubType.gameObject.activeSelf)
            {
                return ListSubType;
            }
            return list;
        }
    }
}
