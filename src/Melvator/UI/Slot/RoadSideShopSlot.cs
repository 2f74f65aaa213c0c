/*
 * Draws one slot of RoadSideShopUI: empty, listed (icon, quantity and price) or sold (faded,
 * with the sold mark and the buyer's name). Taps are passed back to RoadSideShopUI by index, and
 * Tweens restarts the slot's pop-in animation.
 */
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class RoadSideShopSlot : MonoBehaviour
    {
        public GameObject ContainerEmpty;
        public GameObject ContainerItem;
        public UISprite Icon;
        public UILabel LabelQuantity;
        public UILabel LabelPrice;
        public GameObject Sold;
        public UILabel LabelBuyer;

        public GameObject LoadingSpin;

        RoadSideShopUI ui;
        int slotIdx;

        public void Init(RoadSideShopUI ui, int idx)
        {
            this.ui = ui;
            slotIdx = idx;
            LoadingSpin.SetActive(false);
        }

        public void UpdateSlot(UserShopModel data)
        {
            bool isEmpty = data == null || data.IsEmpty;
            ContainerEmpty.SetActive(isEmpty);
            ContainerItem.SetActive(!isEmpty);
            if (isEmpty)
                return;

            UIHelper.SetItemIcon(Icon, data.ItemID, 1f);
            Icon.alpha = data.IsSold ? 0.44f : 1f;
            LabelQuantity.text = string.Format("x{0}", (int)data.Quantity);
            LabelPrice.text = ((int)data.Price).ToString();
            Sold.SetActive(data.IsSold);

            UserPartInfo buyer = null;
            if (data.IsSold && ui.buyingUserInfo != null)
                ui.buyingUserInfo.TryGetValue(data.BuyerUserId, out buyer);
            LabelBuyer.text = buyer != null ? buyer.Name : string.Empty;
        }

        public void Tweens()
        {
            foreach (var t in GetComponents<TweenScale>())
            {
                t.ResetToBeginning();
                t.PlayForward();
            }
        }

        public void OnSelectSlot()
        {
            ui.OnSelectSlot(slotIdx);
        }
    }
}
