using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 편집 모드에서 배치 모드와 바닥 모드를 고르는 버튼 묶음. 고리 UI가 열려 있는 동안은 버튼을 흐리게 하고 막는다.
    /// </summary>
    public class EditSubModeUI : MonoBehaviour
    {
        public void Activate(bool flag)
        {
            foreach (UIButton btn in GetComponentsInChildren<UIButton>(true))
            {
                btn.isEnabled = flag;
            }
        }
    }
}
