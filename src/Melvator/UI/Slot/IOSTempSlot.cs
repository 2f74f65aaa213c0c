/*
 * Shows one discounted product row and sends its buy button to the owning IOSTempUI by row index.
 */
using UnityEngine;
using Melvator.UI.Large;
using Melvator.Types;

namespace Melvator.UI.Slot
{
    public class IOSTempSlot : ScrollListItem
    {
        public UISprite Icon;
        public UILabel LabelDiscountTitle;
        public UILabel LabelNameCount;
        public UILabel LabelPrice;

        private IOSTempUI ui;

        public void Init(IOSTempUI ui, int index, DiscountInfo info)
        {
            this.ui = ui;
            Index = index;
            // Cash rows use id 10200000 for the icon and name, the same id IOSTempUI credits on
            // purchase.
            string itemId = info.Type == ObjectType.Cash ? "10200000" : info.DataId;
            UIHelper.SetItemIcon(Icon, itemId, 1.3f);
            LabelDiscountTitle.text = string.Format("{0}% {1}", info.Discount, info.Title);
            LabelNameCount.text = string.Format("{0} x{1}", L.Item(itemId), info.Count);
            LabelPrice.text = info.PriceStr;
        }

        public void OnBuy()
        {
            // Index is the row set in Init; Buy ignores out-of-range values.
            ui.Buy(Index);
        }
    }
}
