/*
 * Shows the player's gift box as a scrolling list with three tabs (all, user, service) and lets
 * gifts be claimed one at a time or all at once. Start sorts the gift ids from
 * User.Instance.GiftBoxList once and splits them into the tab lists. selectedList points at
 * whichever list the active tab chose, and the scroll list calls InitSlot for each visible row to
 * read that gift from the shared dictionary by id. Claims run as coroutines that send an accept
 * action, mark gifts received in that same dictionary, credit rewards locally and call UpdateList
 * so rows and counts refresh.
 */
namespace Melvator.UI.Large
{
    using Melvator.Action;
    using Melvator.Data;
    using Melvator.Farm;
    using Melvator.GameAction.GiftBox;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;
    using Melvator.UI;
    using Melvator.UI.small;
    using Melvator.UI.Medium;
    using Melvator.UI.Slot;
    using SolJSON;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    
    public class GiftBoxUI : UIBase
    {
        public UILabel labelCount;
        public GameObject BtnGetAll;
        public GameObject BtnGetAllDisabled;
        public List<GameObject> tabs;
        public ScrollList scrollList;
        public GameObject Container;
        public UILabel LabelNoGift;
        /// <summary>
        /// Unclaimed gifts excluding random boxes, as counted by GetNotReceivedGifts; it drives the
        /// Get All button and is the before value when Get All reports how many gifts it claimed.
        /// </summary>
        private int notReceivedGifts;
        /// <summary>
        /// Points at one of the three id lists below, not a copy; InitSlot, OnClickGet and
        /// UpdateList all index into it, so changing it must be followed by UpdateList.
        /// </summary>
        private List<long> selectedList;
        /// <summary>
        /// Gift ids in display order, built once in Start; ids stay listed after being claimed,
        /// since received state is read from the dictionary on each refresh.
        /// </summary>
        private List<long> allGifts;
        private List<long> userGifts;
        private List<long> serviceGifts;

        public GiftBoxUI()
        {
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        private void Start()
        {
            // Starts the list empty with InitSlot as the row filler; UpdateList later sets the
            // real row count.
            this.scrollList.Init(0, new ScrollList.ChangeIndexDelegate(this.InitSlot), new Vector3());
            this.EnableAllButton(false);
            List<KeyValuePair<long, GiftInfo>> list = Enumerable.ToList<KeyValuePair<long, GiftInfo>>(User.Instance.GiftBoxList);
            // Unclaimed gifts come before claimed ones, random boxes lead among unclaimed gifts,
            // and otherwise newer gifts come first. Example: an unclaimed random box created at
            // 100 and an unclaimed item created at 200 sort as box, item; two claimed gifts
            // created at 100 and 200 sort as 200, 100.
            list.Sort(delegate(KeyValuePair<long, GiftInfo> x, KeyValuePair<long, GiftInfo> y) {
                if (x.Key == y.Key)
                {
                    return 0;
                }
                if ((x.Value.IsReceived && y.Value.IsReceived) || (!x.Value.IsReceived && !y.Value.IsReceived))
                {
                    if (!x.Value.IsReceived && !y.Value.IsReceived)
                    {
                        MainType mainType = VariousTypeHelper.GetMainType(x.Value.GiftData.DataId);
                        MainType type2 = VariousTypeHelper.GetMainType(y.Value.GiftData.DataId);
                        if ((mainType == MainType.RandomBox) && (type2 != MainType.RandomBox))
                        {
                            return -1;
                        }
                        if ((mainType != MainType.RandomBox) && (type2 == MainType.RandomBox))
                        {
                            return 1;
                        }
                    }
                    // Returning 1 when x is older or equal puts x later, which gives newest-first
                    // order.
                    if (x.Value.CreatedAt <= y.Value.CreatedAt)
                    {
                        return 1;
                    }
                    return -1;
                }
                if (x.Value.IsReceived && !y.Value.IsReceived)
                {
                    return 1;
                }
                return -1;
            });
            this.allGifts = new List<long>();
            foreach (KeyValuePair<long, GiftInfo> pair in list)
            {
                this.allGifts.Add(pair.Key);
            }
            this.notReceivedGifts = this.GetNotReceivedGifts();
            this.EnableAllButton(this.notReceivedGifts > 0);
            this.userGifts = new List<long>();
            this.serviceGifts = new List<long>();
            // Only User gifts go to userGifts and every other type goes to serviceGifts, so the
            // two tabs together hold every id in allGifts, each keeping the sorted order.
            using (List<long>.Enumerator enumerator = this.allGifts.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    long item = enumerator.Current;
                    if (User.Instance.GiftBoxList[item].GiftType == GiftType.User)
                    {
                        this.userGifts.Add(item);
                        continue;
                    }
                    this.serviceGifts.Add(item);
                }
            }
            // The all tab is shown first.
            this.selectedList = this.allGifts;
            this.UpdateList();
        }

        /// <summary>
        /// Sizes the scroll list to the selected tab and swaps between the row container and the
        /// empty-state label. The count label counts unclaimed gifts in the selected tab only,
        /// random boxes included, unlike GetNotReceivedGifts.
        /// </summary>
        private void UpdateList()
        {
            if (this.selectedList != null)
            {
                this.scrollList.UpdateData(this.selectedList.Count, false);
            }
            // A null or empty selection shows the no-gift label instead of the rows.
            if (((this.selectedList == null) || (this.selectedList.Count == 0)))
            {
                this.Container.SetActive(false);
                this.LabelNoGift.gameObject.SetActive(true);
            }
            else
            {
                this.Container.SetActive(true);
                this.LabelNoGift.gameObject.SetActive(false);
                int num = 0;
                foreach (long gift in this.selectedList)
                {
                    if (User.Instance.GiftBoxList[gift].IsReceived)
                    {
                        continue;
                    }
                    num++;
                }
                this.labelCount.text = L.Format("GiftBoxCount", new object[] { num });
            }
        }

        public void OnClickTab(GameObject go)
        {
            // Toggle callbacks fire when a tab turns off as well as on; only the tab being
            // switched on changes the list.
            if (!go.GetComponent<UIToggle>().value)
            {
                return;
            }
            // This order must match the order of tabs: position 0 is all, 1 is user, 2 is service.
            List<long>[] lists = new List<long>[] { this.allGifts, this.userGifts, this.serviceGifts };
            int index = this.tabs.IndexOf(go);
            // A toggle that is not in tabs is ignored.
            if (index < 0)
            {
                return;
            }
            this.selectedList = lists[index];
            this.UpdateList();
        }

        public void OnClickGetAll()
        {
            base.StartCoroutine(this.GetAllAsync());
        }

        /// <summary>
        /// Claims every unclaimed gift in one request after checking storage room for the item
        /// gifts locally; no request is sent when storage would overflow.
        /// </summary>
        private IEnumerator GetAllAsync()
        {
            UIManager.Instance.ShowIndicator();
            User user = User.Instance;
            List<string> itemIds = new List<string>();
            List<int> counts = new List<int>();
            // Collects the item gifts to check against storage. Gifts whose DataId names an
            // ItemData of type Product are left out, as are gifts whose ObjectType is not Item.
            using (Dictionary<long, GiftInfo>.ValueCollection.Enumerator enumerator = user.GiftBoxList.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GiftInfo gift = enumerator.Current;
                    if (gift.IsReceived)
                    {
                        continue;
                    }
                    GiftDataInfo giftData = gift.GiftData;
                    ItemData itemData;
                    if (!(!string.IsNullOrEmpty(giftData.DataId) && (ConstData.Instance.Item.TryGetValue(giftData.DataId, out itemData) && (itemData.Type == ItemType.Product))))
                    {
                        if (giftData.ObjectType != ObjectType.Item)
                        {
                            continue;
                        }
                        itemIds.Add(giftData.DataId);
                        counts.Add(giftData.Count);
                    }
                }
            }
            string capacityFullWarehouseId = string.Empty;
            // On failure, the warehouse that would overflow goes to the storage-expansion prompt,
            // and the indicator is hidden here because no request is sent.
            if (!user.CheckEarnItemList(itemIds, counts, out capacityFullWarehouseId))
            {
                CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
                UIManager.Instance.HideIndicator();
            }
            else
            {
                GiftBoxAcceptAllAction action = new GiftBoxAcceptAllAction(User.Instance.Context) {
                    GameObject = base.gameObject
                };
                ActionHelper<ResponseGiftBoxList> helper = new ActionHelper<ResponseGiftBoxList>(action, false, false);
                // The success handler credits every gift still unclaimed in the dictionary before
                // it marks the response's gifts as received; reversing these two steps would skip
                // the gifts the response reports.
                yield return helper.StartCoroutine(delegate (ResponseGiftBoxList response) {
                    if ((user.GiftBoxList != null) && (user.GiftBoxList.Count > 0))
                    {
                        foreach (GiftInfo gift in user.GiftBoxList.Values)
                        {
                            if (gift.IsReceived)
                            {
                                continue;
                            }
                            GiftDataInfo giftData = gift.GiftData;
                            // Only Facility, Item, Currency and Cash gifts are credited here;
                            // other object types fall through the switch.
                            switch (giftData.ObjectType)
                            {
                                case ObjectType.Facility:
                                    user.EarnDeco(giftData.DataId, giftData.Count);
                                    break;

                                case ObjectType.Item:
                                    user.EventEarnItem(base.gameObject, giftData.DataId, giftData.Count);
                                    break;

                                case ObjectType.Currency:
                                case ObjectType.Cash:
                                    {
                                        // Cash gifts are credited under this fixed data id instead
                                        // of their own DataId; InitSlot uses the same id for their
                                        // icon.
                                        string dataId = (giftData.ObjectType == ObjectType.Cash) ? "10200000" : giftData.DataId;
                                        user.EventEarnCurrency(base.gameObject, dataId, giftData.Count, true);
                                        break;
                                    }
                            }
                        }
                    }
                    if (response.UpdateGiftBox != null)
                    {
                        if (user.GiftBoxList == null)
                        {
                            user.GiftBoxList = new Dictionary<long, GiftInfo>();
                        }
                        // Only ids already in the dictionary are marked; ids in the response that
                        // the dictionary lacks are ignored rather than added.
                        foreach (KeyValuePair<long, GiftInfo> pair in response.UpdateGiftBox)
                        {
                            if (user.GiftBoxList.ContainsKey(pair.Key))
                            {
                                user.GiftBoxList[pair.Key].IsReceived = true;
                            }
                        }
                    }
                    UIManager.Instance.HideIndicator();
                    // selectedList is assigned only in Start or from the lists Start builds, so a
                    // null here skips the list refresh and the alert.
                    if (this.selectedList == null)
                    {
                        return true;
                    }
                    if (response.AddHappySecondCount > 0)
                    {
                        // Both counters are raised by the same amount taken from the response.
                        user.HappySecondsRemainCountOnToday += response.AddHappySecondCount;
                        user.HappySecondsAddCountOnToday += response.AddHappySecondCount;
                    }
                    this.UpdateList();
                    // The claimed count is the drop in the non-random-box count: for example, 5
                    // before and 2 after reports 3.
                    int num = this.GetNotReceivedGifts();
                    AlertUI ui = UIManager.Instance.Open<AlertUI>();
                    ui.Show(L.Format("ReceiveGifts", new object[] { this.notReceivedGifts - num }));
                    this.notReceivedGifts = num;
                    this.EnableAllButton(this.notReceivedGifts > 0);
                    return true;
                }, delegate (ResponseGiftBoxList response) {
                    // The error handler shows NotEnoughItem as the no-gifts alert and returns
                    // true; every other result returns false.
                    UIManager.Instance.HideIndicator();
                    if (helper.Response.Result == ResultType.NotEnoughItem)
                    {
                        AlertUI ui = UIManager.Instance.Open<AlertUI>();
                        if (ui != null)
                        {
                            ui.Show(L.Get("NoGifts", true));
                        }
                        return true;
                    }
                    return false;
                }, false);
            }
        }

        /// <summary>
        /// Counts gifts in the whole dictionary, not just the current tab, that are unclaimed and
        /// not random boxes. If the only unclaimed gift is a random box, Get All stays disabled
        /// while the count label still includes it.
        /// </summary>
        public int GetNotReceivedGifts()
        {
            int num = 0;
            foreach (KeyValuePair<long, GiftInfo> pair in User.Instance.GiftBoxList)
            {
                if (!(pair.Value.IsReceived || (VariousTypeHelper.GetMainType(pair.Value.GiftData.DataId) == MainType.RandomBox)))
                {
                    num++;
                }
            }
            return num;
        }

        public void OnClickGet(GameObject go)
        {
            // The slot index maps through selectedList to the gift id, so the row must have been
            // filled from the current selection; gifts that are already claimed are ignored.
            GiftBoxSlot component = go.GetComponent<GiftBoxSlot>();
            long giftId = this.selectedList[component.Index];
            GiftInfo info = User.Instance.GiftBoxList[giftId];
            if (!info.IsReceived)
            {
                base.StartCoroutine(this.GetAsync(giftId, info));
            }
        }

        /// <summary>
        /// Claims one gift. It re-reads the gift from the dictionary by id and shows the no-gifts
        /// alert if it is gone or already claimed. It then checks storage for non-Product items,
        /// sends the accept action and shows the reward window.
        /// </summary>
        private IEnumerator GetAsync(long giftId, GiftInfo info)
        {
            User user = User.Instance;
            if (!user.GiftBoxList.ContainsKey(giftId))
            {
                AlertUI ui2 = UIManager.Instance.Open<AlertUI>();
                if (ui2 != null)
                {
                    ui2.Show(L.Get("NoGifts", true));
                }
            }
            else
            {
                GiftInfo gift = user.GiftBoxList[giftId];
                if (!gift.IsReceived)
                {
                    GiftDataInfo giftData = gift.GiftData;
                    ItemData itemData;
                    // True when DataId names an ItemData of type Product; such items skip the
                    // storage check.
                    bool isSpecialItem = !(string.IsNullOrEmpty(giftData.DataId) || (!ConstData.Instance.Item.TryGetValue(giftData.DataId, out itemData) || (itemData.Type != ItemType.Product)));
                    if (giftData.ObjectType == ObjectType.Item)
                    {
                        string capacityFullWarehouseId = string.Empty;
                        if (!isSpecialItem && !user.CheckEarnItem(giftData.DataId, giftData.Count, out capacityFullWarehouseId, true))
                        {
                            CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
                            // Leaves before the indicator is shown, so nothing needs hiding.
                            yield break;
                        }
                    }
                    UIManager.Instance.ShowIndicator();
                    GiftBoxAcceptAction action = new GiftBoxAcceptAction(User.Instance.Context, giftId) {
                        GameObject = base.gameObject
                    };
                    ActionHelper<ResponseGiftBoxList> helper = new ActionHelper<ResponseGiftBoxList>(action, false, false);
                    yield return helper.StartCoroutine(delegate (ResponseGiftBoxList response) {
                        DataInfo data = null;
                        bool isRandomBox = false;
                        if (response.UpdateGiftBox != null)
                        {
                            if (user.GiftBoxList == null)
                            {
                                user.GiftBoxList = new Dictionary<long, GiftInfo>();
                            }
                            // For each reported gift, marks it received and takes the random box
                            // result from RandomBoxData when the gift is a random box with a
                            // matching entry; otherwise it takes the gift's own data. Facility
                            // rewards are credited here. data and isRandomBox keep the last
                            // entry's values, and the reward window shows those.
                            foreach (KeyValuePair<long, GiftInfo> pair in response.UpdateGiftBox)
                            {
                                if (user.GiftBoxList.ContainsKey(pair.Key))
                                {
                                    user.GiftBoxList[pair.Key].IsReceived = true;
                                }
                                GiftDataInfo giftDataInfo = pair.Value.GiftData;
                                isRandomBox = (VariousTypeHelper.GetMainType(giftDataInfo.DataId) == MainType.RandomBox) && (response.RandomBoxData != null) && response.RandomBoxData.ContainsKey(pair.Key);
                                if (isRandomBox)
                                {
                                    data = response.RandomBoxData[pair.Key];
                                }
                                else
                                {
                                    data = giftDataInfo;
                                }
                                if (data.ObjectType == ObjectType.Facility)
                                {
                                    User.Instance.EarnDeco(data.DataId, data.Count);
                                }
                            }
                        }
                        List<DataInfo> datas = new List<DataInfo> {
                            data
                        };
                        // The title and message keys follow whether the shown reward came from a
                        // random box.
                        string title = isRandomBox ? "Reward.Title.RandomBox" : "Reward.Title.Gift";
                        string message = isRandomBox ? "Reward.Text.RandomBox" : "GiftReceive";
                        RewardReceiveUI reward = UIManager.Instance.Open<RewardReceiveUI>();
                        if (reward != null)
                        {
                            reward.Show(datas, title, message);
                            if (isRandomBox)
                            {
                                reward.ShowPollenEffect();
                            }
                        }
                        UIManager.Instance.HideIndicator();
                        this.UpdateList();
                        // Recounts after marking received so the Get All button reflects the
                        // change.
                        this.notReceivedGifts = this.GetNotReceivedGifts();
                        this.EnableAllButton(this.notReceivedGifts > 0);
                        if (response.AddHappySecondCount > 0)
                        {
                            user.HappySecondsRemainCountOnToday += response.AddHappySecondCount;
                            user.HappySecondsAddCountOnToday += response.AddHappySecondCount;
                        }
                        return true;
                    }, delegate (ResponseGiftBoxList response) {
                        UIManager.Instance.HideIndicator();
                        // Missing or already completed gifts show the no-gifts alert and return
                        // true; other results return false.
                        if ((helper.Response.Result == ResultType.NotExistsData) || (helper.Response.Result == ResultType.AlreadyCompleted))
                        {
                            AlertUI ui = UIManager.Instance.Open<AlertUI>();
                            if (ui != null)
                            {
                                ui.Show(L.Get("NoGifts", true));
                            }
                            return true;
                        }
                        return false;
                    }, false);
                }
                else
                {
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("NoGifts", true));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a name and count text. User gift names appear verbatim in brackets, while other
        /// names are localized as keys; facility ids use the facility name lookup and all others
        /// use the item lookup. Example: a service gift with name key K holding 3 of an item gives
        /// "[localized K] itemnamex3".
        /// </summary>
        private string GetTitleText(ref GiftInfo gift)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(gift.Name))
            {
                if (gift.GiftType == GiftType.User)
                {
                    stringBuilder.AppendFormat("[{0}]", gift.Name);
                }
                else
                {
                    stringBuilder.AppendFormat("[{0}]", L.Get(gift.Name, true));
                }
            }
            if ((gift != null) && (gift.GiftData != null))
            {
                string str = (gift.GiftData.ObjectType == ObjectType.Facility) ? L.Facility(gift.GiftData.DataId) : L.Item(gift.GiftData.DataId);
                stringBuilder.AppendFormat(" {0}x{1}", str, gift.GiftData.Count);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Row filler called by the scroll list with an index into selectedList; it reads
        /// everything from the shared dictionary, so a claimed gift shows as received on the next
        /// refresh.
        /// </summary>
        private void InitSlot(ScrollListItem item, int index)
        {
            GiftBoxSlot slot = item as GiftBoxSlot;
            long key = this.selectedList[index];
            GiftInfo giftInfo = User.Instance.GiftBoxList[key];
            GiftDataInfo giftData = giftInfo.GiftData;
            if (giftData.ObjectType == ObjectType.Facility)
            {
                UIHelper.SetDecoIcon(slot.Icon, giftData.DataId, 0.9f, false, false);
            }
            else
            {
                string dataId = giftData.DataId;
                // Cash and Exp gifts swap their DataId for fixed ids used only to pick the icon.
                if (giftData.ObjectType == ObjectType.Cash)
                {
                    dataId = "10200000";
                }
                if (giftData.ObjectType == ObjectType.Exp)
                {
                    dataId = "clover";
                }
                // With no id, no icon is set, and the gift data is logged as JSON along with the
                // row index.
                if (dataId == null)
                {
                    Debug.LogErrorFormat("data.DataId == null {0} {1}", SolJSON.Convert.JsonConverter.ToJSON(giftData, false), index);
                }
                else
                {
                    float scale = 1f;
                    // The first match picks the scale: item gifts use 0.8, then one fixed id uses
                    // 0.66, then three random box subtypes use 0.56, 0.65 and 0.8; anything else
                    // keeps 1.
                    if (giftData.ObjectType == ObjectType.Item)
                    {
                        scale = 0.8f;
                    }
                    else if (dataId.Equals("10700000"))
                    {
                        scale = 0.66f;
                    }
                    else if (VariousTypeHelper.GetSubType(dataId) == SubType.RandomBox_WhiteDay)
                    {
                        scale = 0.56f;
                    }
                    else if (VariousTypeHelper.GetSubType(dataId) == SubType.RandomBox_Green)
                    {
                        scale = 0.65f;
                    }
                    else if (VariousTypeHelper.GetSubType(dataId) == SubType.RandomBox_Halloween)
                    {
                        scale = 0.8f;
                    }
                    UIHelper.SetItemIcon(slot.Icon, dataId, scale, false);
                }
            }
            slot.LabelName.text = this.GetTitleText(ref giftInfo);
            if (giftInfo.GiftType == GiftType.User)
            {
                slot.LabelDesc.text = giftInfo.Message;
            }
            else
            {
                slot.LabelDesc.text = L.Get(giftInfo.Message, true);
            }
            if ((giftInfo == null) || (giftData == null))
            {
                slot.LabelGet.text = L.Get("Btn.Ok", true);
            }
            else if (VariousTypeHelper.GetMainType(giftData.DataId) == MainType.RandomBox)
            {
                slot.LabelGet.text = L.Get("Btn.Open", true);
            }
            else
            {
                slot.LabelGet.text = L.Get("Btn.Get", true);
            }
            slot.LabelReceived.text = L.Get("Received", true);
            long timestamp = Timer.GetTimestamp();
            int elapsed = (int) (timestamp - giftInfo.CreatedAt);
            // Age is clamped at zero, so a creation time ahead of the local clock shows as zero
            // rather than as a negative value.
            if (elapsed < 0)
            {
                elapsed = 0;
            }
            slot.LabelTime.text = string.Format("{0} {1}", Timer.ToString((long) elapsed), L.Get("Ago", true));
            slot.IsReceived = giftInfo.IsReceived;
            // The separator is hidden on the last row: with 5 rows, only index 4 has none.
            slot.Dotted.gameObject.SetActive(index != (this.selectedList.Count - 1));
            slot.Init(giftInfo);
        }

        /// <summary>
        /// Exactly one of the two buttons is active at a time.
        /// </summary>
        private void EnableAllButton(bool value)
        {
            this.BtnGetAll.SetActive(value);
            this.BtnGetAllDisabled.SetActive(!value);
        }
    }
}
