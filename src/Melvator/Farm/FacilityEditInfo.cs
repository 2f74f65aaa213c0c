using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 편집 모드에서 선택된 시설 하나. 선택할 때의 칸과 회전을 기억해 두었다가 내려놓을 수 없으면 되돌린다.
    /// Border 는 밭에만 붙는 선택 테두리다.
    /// </summary>
    public class FacilityEditInfo
    {
        public Facility Facility;
        public int OriginalCol;
        public int OriginalRow;
        public bool IsRotate;
        public GameObject Border;
    }
}
