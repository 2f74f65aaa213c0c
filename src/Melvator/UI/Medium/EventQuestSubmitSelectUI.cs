using UnityEngine;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// 이벤트 퀘스트 미션에 낼 아이템 수를 고른다. 0 부터 MaxCount(남은 수와 가진 수 중 작은 쪽)까지.
    /// OnOk 는 아이템과 수를 미션 화면에 돌려주고 닫는다.
    /// </summary>
    public class EventQuestSubmitSelectUI : HarvestSubmitSelectUI
    {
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
    }
}
