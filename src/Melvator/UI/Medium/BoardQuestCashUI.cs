/*
 * Shows the items missing for a board order and the total premium-currency price of buying them.
 * Show works out the shortfall of each order line, merges lines for the same item and adds up the
 * cost. ShowItem fills the pre-made item slots in order, resizes the frame and lays out the grid.
 * Start wires the confirm button to run Callback and then close, so Callback must be assigned
 * before the first frame.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.Util;
using UnityEngine;
using Melvator.Struct;

namespace Melvator.UI.Medium
{
    public class BoardQuestCashUI : UIBase
    {
        public Transform Frame;
        public Transform CloseBtnPosition;
        public Transform CloseBtn;

        public UIGrid grid;
        public List<BoardQuestProduct> items;

        public UILabel labelCash;
        public UIButton btn;

        public EventDelegate Callback { get; set; }
        /// <summary>
        /// The frame is widened only from this many visible items upward.
        /// </summary>
        readonly int changeFrameMinItemCount = 5;
        /// <summary>
        /// Width scales indexed by visible count minus 5: 5 items use 0.86, 6 items use 0.94, and 7
        /// or more leave the scale unchanged.
        /// </summary>
        readonly float[] FrameXSize = new float[] { 0.86f, 0.94f };

        public void Show(BoardQuestModel quest)
        {
            Dictionary<string, int> requires = new Dictionary<string, int>();
            int totalCash = 0;

            foreach (var order in quest.Orders)
            {
                int haveCount = User.Instance.GetItemCount(order.DataId);
                // Only lines the player is short on are counted. An order of 8 with 3 in stock
                // costs 5 × InstantCash.
                if (haveCount < order.Count)
                {
                    int needCount = order.Count - haveCount;
                    var item = ConstData.Instance.Item[order.DataId];
                    totalCash += (item.InstantCash * needCount);

                    // Several lines for the same item add up into one entry.
                    if (requires.ContainsKey(order.DataId))
                        requires[order.DataId] += needCount;
                    else
                        requires.Add(order.DataId, needCount);
                }
            }

            ShowItem(ref requires, totalCash);
        }

        public void ShowItem(ref Dictionary<string, int> requires, int totalCash)
        {
            // Hides every slot first, so slots from an earlier call do not stay visible.
            foreach (var hide in items)
                hide.gameObject.SetActive(false);

            int idx = 0;

            foreach (var pair in requires)
            {
                // Requirements beyond the number of slots are not shown, but their cost is still
                // part of totalCash.
                if (items.Count <= idx)
                    break;

                BoardQuestProduct slot = items[idx];
                UIHelper.SetItemIcon(slot.icon, pair.Key, 0.9f, true);
                slot.labelCount.text = pair.Value.ToString();

                slot.gameObject.SetActive(true);

                idx++;
            }

            // ResizeFrame counts active slots, so it has to run after the slots are switched on.
            // The grid repositions after the resize.
            ResizeFrame();
            grid.Reposition();
            labelCash.text = totalCash.ToString();
        }

        private void ResizeFrame()
        {
            if (Frame == null || CloseBtnPosition == null || CloseBtn == null)
                return;

            int itemCount = items.Where(x => x.gameObject.activeSelf).Count();

            if (itemCount < changeFrameMinItemCount)
                return;

            int idx = itemCount - changeFrameMinItemCount;

            if (idx > FrameXSize.Length - 1)
                return;

            float scale = FrameXSize[idx];

            Frame.localScale = new Vector3(scale, Frame.localScale.y, 1f);

            // Moves the close button onto a marker inside the frame so it follows the new width.
            CloseBtn.position = CloseBtnPosition.position;
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            // Callback is added before OnClose, so the purchase action runs before the window
            // closes.
            btn.onClick.Add(Callback);
            btn.onClick.Add(new EventDelegate(OnClose));
        }

        public void ProduceNotEnoughItem(UISprite item)
        {
            // The sprite name is used as the item id when moving to the facility that produces
            // that item.
            string dataId = item.spriteName;
            CommonHelper.MoveToFacility(dataId, true);
        }
    }
}
