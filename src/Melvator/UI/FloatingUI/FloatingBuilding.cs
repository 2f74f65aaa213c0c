using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 끌어서 옮기고 있는 건물 위에 뜨는 표시. 건물을 따라다니는 일은 FloatingUIBase 가 한다.
    /// </summary>
    public class FloatingBuilding : FloatingUIBase
    {
    }
}
