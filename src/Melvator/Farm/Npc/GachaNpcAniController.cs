using UnityEngine;

namespace Melvator.Farm.Npc
{
    /// <summary>
    /// 가챠 가게 NPC. 새 가챠가 열렸으면 알리는 동작을, 아니면 기다리는 동작을 한다.
    /// </summary>
    public class GachaNpcAniController : MonoBehaviour
    {
        public Animator Ani = null;

        public void Init(bool isFirstShow)
        {
            if (Ani == null)
            {
                return;
            }
            Ani.Play(isFirstShow ? "FirstShow" : "Wait");
        }
    }
}
