/*
 * The notice board of delivery orders. Show draws every slot from the user's board quests, keyed
 * "0", "1", ... like the slots' game object names, and redraws them each second while open. Select
 * shows the chosen order's lines with the stock the player has, and offers to deliver and discard
 * an active order or to bring a waiting one back at once for the cash of its remaining time, which
 * the slots report through ShowBuyCashValue. A delivery the player lacks items for opens
 * BoardQuestCashUI, which pays the shortfall in cash. After a delivery Aimit flies off with the
 * order and brings the reward back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.BoardQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class BoardQuestUI : ReusableUI
    {
        /// <summary>
        /// Slots map to quests by position: slot i shows the quest keyed i.ToString().
        /// </summary>
        public List<BoardQuestSlot> slots;
        /// <summary>
        /// One row per order line. Orders past items.Count are not shown.
        /// </summary>
        public List<BoardQuestProduct> items;
        public UIGrid grid;

        public UIButton btnComplete;
        public UIButton btnDiscard;
        public UIButton btnBuy;
        public UILabel labelBuyCash;

        /// <summary>
        /// The instant refill price of each waiting slot, by key.
        /// </summary>
        private readonly Dictionary<string, int> buyCash = new Dictionary<string, int>();

        void Start()
        {
            btnComplete.onClick.Add(new EventDelegate(OnComplete));
            btnDiscard.onClick.Add(new EventDelegate(OnDiscard));
            btnBuy.onClick.Add(new EventDelegate(OnBuy));
        }

        void OnEnable()
        {
            // Deactivating the object stops its coroutines, so each enable starts a single refresh
            // loop.
            StartCoroutine(Refresh());
        }

        private IEnumerator Refresh()
        {
            while (true)
            {
                // The loop waits first, so its first redraw comes one second after enable. Show
                // draws at once.
                yield return new WaitForSeconds(1f);
                UpdateSlots();
            }
        }

        public void Show()
        {
            UpdateSlots();

            // The last chosen order stays chosen; otherwise the first one shown is.
            string key = User.Instance.BoardQuestSelectedId;
            // If the remembered key has no active slot, the first active slot is chosen. With no
            // active slot, the empty key selects nothing and hides all three buttons.
            BoardQuestSlot selected = slots.Find(x => x.gameObject.activeSelf && x.gameObject.name == key)
                ?? slots.Find(x => x.gameObject.activeSelf);
            Select(selected == null ? string.Empty : selected.gameObject.name);
        }

        private void UpdateSlots()
        {
            Dictionary<string, BoardQuestModel> quests = User.Instance.BoardQuest;
            // One timestamp is taken for all slots, so every slot counts from the same moment.
            long now = Timer.GetTimestamp();
            for (int i = 0; i < slots.Count; i++)
            {
                string key = i.ToString();
                BoardQuestModel quest = null;
                bool has = quests != null && quests.TryGetValue(key, out quest) && quest != null;
                // The name is set on every pass because Show and Select find slots by it.
                slots[i].gameObject.name = key;
                slots[i].ui = this;
                slots[i].gameObject.SetActive(has);
                if (has)
                {
                    slots[i].SetData(this, key, quest, now);
                    slots[i].ChangeClock(key == User.Instance.BoardQuestSelectedId);
                }
            }
        }

        public void Select(string key)
        {
            User.Instance.BoardQuestSelectedId = key;
            foreach (var slot in slots)
            {
                slot.ChangeClock(slot.gameObject.name == key);
            }

            BoardQuestModel quest = GetQuest(key);
            // DeletedAt > 0 marks a waiting order, which offers only buy. An active order offers
            // complete and discard. With no quest, all three buttons are hidden.
            bool isWaiting = quest != null && quest.DeletedAt > 0;
            btnComplete.gameObject.SetActive(quest != null && !isWaiting);
            btnDiscard.gameObject.SetActive(quest != null && !isWaiting);
            btnBuy.gameObject.SetActive(isWaiting);
            UpdateBuyCash(key);

            int idx = 0;
            // Waiting orders show no lines. Every row not filled is hidden by the loop below.
            if (quest != null && !isWaiting && quest.Orders != null)
            {
                foreach (var order in quest.Orders)
                {
                    if (idx >= items.Count)
                    {
                        break;
                    }
                    BoardQuestProduct item = items[idx++];
                    int have = User.Instance.GetItemCount(order.DataId);
                    UIHelper.SetItemIcon(item.icon, order.DataId, 0.9f, true);
                    item.labelName.text = L.Item(order.DataId);
                    item.labelCount.text = string.Format("{0}/{1}", have, order.Count);
                    // The check mark shows once the player holds enough, e.g. 5/5 or 6/5.
                    item.IconComplete.SetActive(have >= order.Count);
                    item.gameObject.SetActive(true);
                }
            }
            for (; idx < items.Count; idx++)
            {
                items[idx].gameObject.SetActive(false);
            }
            grid.Reposition();
        }

        public void ShowBuyCashValue(string key, int time)
        {
            // Negative times are clamped to 0 before conversion. Prices are stored for every key,
            // so one is ready when its slot is selected.
            buyCash[key] = Calculator.TimeToCashValue(Math.Max(0, time));
            if (key == User.Instance.BoardQuestSelectedId)
            {
                UpdateBuyCash(key);
            }
        }

        private void UpdateBuyCash(string key)
        {
            int cash;
            // A key with no reported price shows an empty label.
            labelBuyCash.text = buyCash.TryGetValue(key, out cash) ? cash.ToString() : string.Empty;
        }

        private BoardQuestModel GetQuest(string key)
        {
            BoardQuestModel quest = null;
            // An empty key or a missing board returns null without a lookup.
            if (User.Instance.BoardQuest != null && !string.IsNullOrEmpty(key))
            {
                User.Instance.BoardQuest.TryGetValue(key, out quest);
            }
            return quest;
        }

        public void OnComplete()
        {
            string key = User.Instance.BoardQuestSelectedId;
            BoardQuestModel quest = GetQuest(key);
            if (quest == null || quest.DeletedAt > 0)
            {
                return;
            }

            // With enough items, the order is delivered directly. The last argument is true only
            // on the path through BoardQuestCashUI.
            if (quest.IsCompleted(User.Instance))
            {
                Run(new BoardQuestCompleteAction(User.Instance.Context, key, false), true);
                return;
            }

            BoardQuestCashUI cashUI = UIManager.Instance.Open<BoardQuestCashUI>();
            if (cashUI != null)
            {
                cashUI.Show(quest);
                // The key is captured when Complete is pressed, so the delivery targets that order
                // even if the selection changes first.
                cashUI.Callback = new EventDelegate(() => Run(new BoardQuestCompleteAction(User.Instance.Context, key, true), true));
            }
        }

        public void OnDiscard()
        {
            // Discard and buy are not deliveries, so Aimit stays put.
            Run(new BoardQuestDiscardAction(User.Instance.Context, User.Instance.BoardQuestSelectedId), false);
        }

        public void OnBuy()
        {
            Run(new BoardQuestBuyAction(User.Instance.Context, User.Instance.BoardQuestSelectedId), false);
        }

        private void Run(ActionBase action, bool isDelivery)
        {
            action.GameObject = gameObject;
            // On success, Aimit flies only for deliveries, and Show redraws from the updated
            // quests. The failure handler leaves the screen unchanged.
            new ActionHelper<ResponseBase>(action).StartCoroutine(response =>
            {
                if (isDelivery && Farm.Farm.Instance.aimit != null)
                {
                    Farm.Farm.Instance.aimit.Delivery();
                }
                Show();
                return true;
            }, response => false);
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
