using UnityEngine;

using Melvator.UnityUtils;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 시설 위에 떠서 상태를 알리는 표시. 대상 시설을 따라다니고, 누르면 정해진 함수를 부른다.
    /// </summary>
    public class FacilityIndicator : MonoBehaviour
    {
        public delegate void CallbackDelegate();

        /// <summary>
        /// 따라다닐 시설.
        /// </summary>
        public GameObject Target;

        /// <summary>
        /// 표시 그림. 보일지 말지를 시설이 정한다.
        /// </summary>
        public GameObject Icon;

        /// <summary>
        /// 대상 위치에서 더하는 월드 좌표 거리.
        /// </summary>
        public Vector3 PositionOffset;

        public CallbackDelegate ClickCallback;

        private void LateUpdate()
        {
            if (null == this.Target || null == MainCamera.Instance)
            {
                return;
            }

            transform.position = MainCamera.Instance.WorldToUIPoint(this.Target.transform.position + this.PositionOffset);
        }

        private void OnClick()
        {
            if (null != this.ClickCallback)
            {
                this.ClickCallback();
            }
        }
    }
}
