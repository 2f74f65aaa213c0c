using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 스토리 말풍선을 누르라고 가리키는 손가락. Show 로 말풍선 위에 띄우고,
    /// 그 말풍선이 사라지면 함께 숨는다.
    /// </summary>
    public class InduceStoryUIClick : MonoBehaviour
    {
        public GameObject Pointer;

        private GameObject target;

        private void OnEnable()
        {
            target = null;
            Pointer.SetActive(false);
        }

        public void Show(GameObject target)
        {
            this.target = target;
            Pointer.transform.position = target.transform.position;
            Pointer.SetActive(true);
        }

        private void Update()
        {
            if (Pointer.activeSelf && (target == null || !target.activeInHierarchy))
            {
                Pointer.SetActive(false);
            }
        }
    }
}
