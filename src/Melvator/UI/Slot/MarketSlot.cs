/*
 * Draws one roadside market slot for MarketUI. A slot is either a regular sale slot backed by
 * User.Instance.Market[idx] or an extra "add" slot that shows a cash price. Init picks the box
 * sprite, icon, amount and price from the sale entry, and purchased entries are shown faded with
 * the sold mark. Taps are passed back to MarketUI by index, and Tweens restarts the slot's pop-in
 * animation.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Model;
using Melvator.UI.Large;
using Melvator.Types;

namespace Melvator.UI.Slot
{
    public class MarketSlot : MonoBehaviour
    {
        public UISprite Bg1;
        public UISprite Bg2;
        public UIButton BtnBox;

        public GameObject ContainerBasic;

        public UILabel LabelAmount;
        public UISprite Icon;
        public GameObject Sold;
        public UILabel LabelPrice;
        public GameObject ContainerAdd;

        public UILabel LabelCash;

        public GameObject LoadingSpin;

        MarketUI ui;
        int slotIdx;

        public void Init(MarketUI ui, int idx, bool isAddSlot, int cashAmount)
        {
            this.ui = ui;

            slotIdx = idx;

            LoadingSpin.SetActive(false);

            ContainerBasic.SetActive(!isAddSlot);
            ContainerAdd.SetActive(isAddSlot);

            // Add slots have no market entry, so info is null and every later use of info sits
            // behind the !isAddSlot check.
            var info = isAddSlot ? null : User.Instance.Market[idx];

            // The || short-circuits on add slots, so info is never read when it is null. Purchased
            // slots share the second box sprite with add slots.
            var boxName = isAddSlot || info.IsPurchased ? "roadshop_box2_00" : "roadshop_box1_00";

            Bg1.spriteName = boxName;
            Bg2.spriteName = boxName;

            BtnBox.normalSprite = boxName;

            if (!isAddSlot)
            {
                LabelAmount.text = info.Data.Count.ToString();

                // Other object types set no icon, so the sprite keeps its previous image.
                switch (info.Data.ObjectType)
                {
                    case ObjectType.Facility:
                        UIHelper.SetDecoIcon(Icon, info.Data.DataId, 0.8f);
                        break;
                    case ObjectType.Item:
                    case ObjectType.Various:
                        UIHelper.SetItemIcon(Icon, info.Data.DataId, 1f);
                        break;
                    default:
                        break;
                }

                // Sold goods stay visible at 44% opacity.
                Icon.alpha = info.IsPurchased ? 0.44f : 1f;

                // LabelPrice and Sold are optional on the prefab, so each is touched only when
                // assigned.
                if (LabelPrice != null)
                {
                    LabelPrice.gameObject.SetActive(!info.IsPurchased);

                    if (!info.IsPurchased)
                    {
                        LabelPrice.text = info.Price.ToString();
                    }
                }

                if (Sold != null)
                {
                    Sold.SetActive(info.IsPurchased);
                }
            }
            else
            {
                LabelCash.text = cashAmount.ToString();
            }
        }

        public void Tweens()
        {
            // Only TweenScale components in group 2 are restarted. Tweens in other groups on this
            // object are left alone.
            var tweens = GetComponents<TweenScale>();

            foreach (var t in tweens)
            {
                if (t.tweenGroup == 2)
                {
                    t.ResetToBeginning();

                    t.PlayForward();
                }
            }
        }

        public void OnSelectSlot()
        {
            // MarketUI receives the index stored by Init, and for add slots this is the idx the
            // caller passed.
            ui.OnSelectSlot(slotIdx);
        }
    }
}
