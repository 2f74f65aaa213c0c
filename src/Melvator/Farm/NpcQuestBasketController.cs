using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The basket of one NPC quest on the farm. Its indicator tells the owner that a friend's
    /// help is waiting to be collected.
    /// </summary>
    public class NpcQuestBasketController : MonoBehaviour
    {
        public GameObject Indicator;

        public void SetIndicator(bool isShow)
        {
            if (Indicator != null)
            {
                Indicator.SetActive(isShow);
            }
        }
    }
}
