using Melvator.Farm;
using UnityEngine;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// 이벤트 퀘스트 미션에 낼 아이템 수를 고른다. 0 부터 MaxCount(남은 수와 가진 수 중 작은 쪽)까지.
    /// OnOk 는 아이템과 수를 미션 화면에 돌려주고 닫는다.
    /// </summary>
    public class EventQuestSubmitSelectUI : UIBase
    {
        public delegate void SelectCallback(string itemId, int count);

        public UISprite IconItem;
        public UILabel LabelName;
        public UILabel LabelCount;

        private SelectCallback callback;
        private string itemId;
        private int count;
        private int maxCount;

        /// <summary>
        /// 고를 수 있는 가장 큰 수. 지금 고른 수도 그 안으로 줄인다.
        /// </summary>
        public int MaxCount
        {
            get { return maxCount; }
            set
            {
                maxCount = Mathf.Max(value, 0);
                count = Mathf.Clamp(count, 0, maxCount);
                ShowCount();
            }
        }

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

        private void ShowCount()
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
