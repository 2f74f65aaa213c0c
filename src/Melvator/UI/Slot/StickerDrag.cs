/*
 * The newly won sticker waiting in StickerBookUI. Dragging or tapping it picks it up and lights
 * the blank slots of the open pages; dropping or tapping a blank slot places it there, marks it
 * received and lets the book show the next new sticker.
 */
using Melvator.Struct;
using Melvator.UI.Large;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class StickerDrag : MonoBehaviour
    {
        public UISprite Sticker;

        /// <summary>
        /// The sticker picked up, until it is placed in a slot.
        /// </summary>
        private static StickerDrag held;

        private SeveralRankResultInfo info;

        public void SetData(SeveralRankResultInfo info)
        {
            this.info = info;
            Sticker.spriteName = string.Format("sticker_{0}", info.RankType);
        }

        void OnClick()
        {
            PickUp();
        }

        void OnDragStart()
        {
            PickUp();
        }

        private void PickUp()
        {
            if (info == null)
                return;
            held = this;
            GetComponentInParent<StickerBookUI>().ShowBlankSlots(true);
        }

        public static void PlaceHeld(StickerSlot slot)
        {
            if (held == null || held.info == null || !slot.IsBlank)
                return;

            StickerDrag drag = held;
            held = null;
            StickerBookUI ui = drag.GetComponentInParent<StickerBookUI>();

            drag.info.Received = true;
            slot.SetData(drag.info, true);
            drag.info = null;

            ui.ShowBlankSlots(false);
            ui.AddCount();
            ui.ShowNewSticker();
        }
    }
}
