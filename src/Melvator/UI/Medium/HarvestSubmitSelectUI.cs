/*
 * Chooses how many of one item to hand in to the harvest festival, from 0 up to the player's
 * stock. OnOk hands the item and the count back to the submit screen and closes.
 */
using Melvator.Farm;
using UnityEngine;

namespace Melvator.UI.Medium
{
    public class HarvestSubmitSelectUI : UIBase
    {
        public delegate void SelectCallback(string itemId, int count);

        public UISprite IconItem;
        public UILabel LabelName;
        public UILabel LabelCount;

        private SelectCallback callback;
        private string itemId;
        protected int count;
        protected int maxCount;

        public void Show(SelectCallback callback, string itemId, int count)
        {
            this.callback = callback;
            this.itemId = itemId;
            maxCount = User.Instance.GetItemCount(itemId);
            this.count = Mathf.Clamp(count, 0, maxCount);

            UIHelper.SetItemIcon(IconItem, itemId);
            LabelName.text = L.Item(itemId);
            ShowCount();
        }

        public void OnPlus()
        {
            count = Mathf.Min(count + 1, maxCount);
            ShowCount();
        }

        public void OnMinus()
        {
            count = Mathf.Max(count - 1, 0);
            ShowCount();
        }

        public void OnMax()
        {
            count = maxCount;
            ShowCount();
        }

        protected void ShowCount()
        {
            LabelCount.text = string.Format("{0}/{1}", count, maxCount);
        }

        public void OnOk()
        {
            if (callback != null)
            {
                callback(itemId, count);
            }
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
