/*
 * One advertisement in PamphletUI: the advertising player's name, level and picture, and the goods
 * on sale in that player's roadside shop. Tapping it visits that player's farm with the roadside
 * shop open.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class PamphletSlot : MonoBehaviour
    {
        public GameObject ProfileObject;
        public UILabel LabelName;
        public UILabel LabelLevel;
        public UISprite IconItem;
        public UILabel LabelQuantity;
        public UILabel LabelPrice;
        public GameObject Visited;

        private AdvertiseInfo info;

        public void Init(int index, AdvertiseInfo info)
        {
            this.info = info;
            LabelName.text = info.Name;
            LabelLevel.text = info.Level.ToString();
            Profile.SetProfile(this, ProfileObject, info.ProfileUrl, info.UserId, info.IsProvideUserInfo);
            Visited.SetActive(info.IsVisit);

            bool hasItem = info.UserShop != null && !info.UserShop.IsEmpty;
            IconItem.gameObject.SetActive(hasItem);
            LabelQuantity.text = hasItem ? string.Format("x{0}", (int)info.UserShop.Quantity) : string.Empty;
            LabelPrice.text = hasItem ? ((int)info.UserShop.Price).ToString() : string.Empty;
            if (hasItem)
                UIHelper.SetItemIcon(IconItem, info.UserShop.ItemID, 0.8f);
        }

        public void OnClick()
        {
            if (info == null)
                return;
            if (FriendVisitHelper.Visit(info.UserId, true))
            {
                info.IsVisit = true;
                Visited.SetActive(true);
            }
        }
    }
}
