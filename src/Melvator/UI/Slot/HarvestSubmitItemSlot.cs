/*
 * One item slot used in three ways. SetSlot shows an inventory item that can be selected,
 * SetSlotSelected shows an item already chosen along with the chosen count, and SetSlotReward
 * shows a reward on the submission result screen. A click passes the item id to
 * HarvestSubmitUI.OnSelectSubmitItems only when the user still holds at least one of that item. A
 * press shows a tooltip.
 */
using UnityEngine;
using Melvator.UI.Large;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.FloatingUI;

namespace Melvator.UI.Slot
{
	public class HarvestSubmitItemSlot : MonoBehaviour
    {
        public UISprite Item;
        public GameObject Check;
        public UILabel LabelName;
        public UILabel LabelCount;
        /// <summary>
        /// Set only by SetSlotSelected and read by OnClickByItem.
        /// </summary>
        public string ItemId;

        private HarvestSubmitUI selectUI;
        /// <summary>
        /// Set only by SetSlot; OnSelect and OnPress do nothing while it is null.
        /// </summary>
        private ItemData itemData;

        public void SetSlot(HarvestSubmitUI ui, ItemData itemData, bool isSelected)
        {
            selectUI = ui;
            this.itemData = itemData;
            gameObject.SetActive(true);
            UIHelper.SetItemIcon(Item, itemData.Id, 0.9f);
            Check.SetActive(isSelected);
            LabelName.text = L.Item(itemData.Id);
            // The count shown is the user's current holding, not a selected amount.
            LabelCount.text = string.Format("x {0}", L.Format("Harvest.Result.Count", StringHelper.Numbering(User.Instance.GetItemCount(itemData.Id))));
        }

        public void SetSlotSelected(HarvestSubmitUI ui, string dataId, int count)
        {
            selectUI = ui;
            gameObject.SetActive(true);
            UIHelper.SetItemIcon(Item, dataId, 0.9f);
            LabelName.text = L.Item(dataId);
            LabelCount.text = L.Format("Harvest.Submit.SelectItemCount", StringHelper.Numbering(count));
            ItemId = dataId;
        }

        public void SetSlotReward(DataInfo reward)
        {
            if (reward.ObjectType == ObjectType.Deco)
            {
                UIHelper.SetDecoIcon(Item, reward.DataId, 0.8f);
                LabelName.text = L.Facility(reward.DataId);
            }
            else if (reward.ObjectType == ObjectType.Cash)
            {
                UIHelper.SetItemIcon(Item, "10200000", 1f);
                LabelName.text = L.Item("10200000");
            }
            else
            {
                string dataId = reward.DataId;
                // Id 10700000 is drawn at 0.66 scale and other item ids at full scale.
                float scaleFactor = dataId.Equals("10700000") ? 0.66f : 1f;
                UIHelper.SetItemIcon(Item, dataId, scaleFactor);
                LabelName.text = L.Item(dataId);
            }

            LabelCount.text = string.Format("x {0}", L.Format("Harvest.Result.Count", StringHelper.Numbering(reward.Count)));
        }

        public void OnSelect()
        {
            // Ignored when the slot was not filled by SetSlot or when the user has none of the
            // item left.
            if (itemData == null || User.Instance.GetItemCount(itemData.Id) <= 0)
                return;

            selectUI.OnSelectSubmitItems(itemData.Id);
        }

        public void OnClickByItem()
        {
            if (string.IsNullOrEmpty(ItemId) || User.Instance.GetItemCount(ItemId) <= 0)
                return;
            
            selectUI.OnSelectSubmitItems(ItemId);
        }

        /// <summary>
        /// NGUI sends OnPress with true on press and false on release; a release always hides the
        /// tooltip.
        /// </summary>
        private void OnPress(bool flag)
        {
            if (itemData == null)
                return;

            if (flag)
            {
                // An item the user does not hold and whose unlock level is above the user's level
                // shows the required level; every other case shows the item tooltip.
                if (User.Instance.GetItemCount(itemData.Id) > 0)
                {
                    FloatingUI.FloatingUI.Instance.tooltip.ShowItem(gameObject, itemData.Id);
                }
                else if (User.Instance.Info.Level < itemData.UnlockLevel)
                {
                    string message = L.Format("Tooltip.RequireUserLevel", itemData.UnlockLevel);
                    FloatingUI.FloatingUI.Instance.tooltip.ShowText(gameObject, string.Empty, message);
                }
                else
                {
                    FloatingUI.FloatingUI.Instance.tooltip.ShowItem(gameObject, itemData.Id);
                }
            }
            else
            {
                FloatingUI.FloatingUI.Instance.tooltip.Hide();
            }
        }
	}
}
