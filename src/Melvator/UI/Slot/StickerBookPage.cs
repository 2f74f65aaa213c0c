using System.Collections.Generic;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// One page of the sticker book with its nine sticker slots, in reading order.
    /// </summary>
    public class StickerBookPage : UIBookPage
    {
        public List<StickerSlot> StickerList;
    }
}
