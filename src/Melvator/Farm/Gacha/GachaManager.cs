using Melvator.Farm.Npc;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.Farm.Gacha
{
    /// <summary>
    /// 농장의 가챠 가게. 새 가챠가 열렸으면(IsFirstShow) 처음 들어올 때 카메라를 가게 NPC 로 옮긴다.
    /// 가챠를 돌리는 동안(IsDoingGacha)은 다시 연결 같은 처리를 미룬다.
    /// </summary>
    public class GachaManager : MonoBehaviour
    {
        public GachaNpcAniController Npc;
        public GameObject Indicator;

        public bool IsFirstShow { get; set; }
        public bool IsDoingGacha { get; set; }

        public void TryToShowEffect(float zoom)
        {
            if (!IsFirstShow || Npc == null)
            {
                return;
            }
            IsFirstShow = false;
            MainCamera.Instance.MoveTo(Npc.transform.position, 3f, zoom);
        }

        /// <summary>
        /// 가챠 결과 화면을 닫으면 가게도 평소로 돌아간다.
        /// </summary>
        public void HideGachaUI()
        {
            IsDoingGacha = false;
            if (Npc != null)
            {
                Npc.Init(false);
            }
        }
    }
}
