/*
 * Plays a random idle clip each time EndAni is called, so a waiting visitor varies its motion.
 */
using UnityEngine;
using System;

namespace Melvator.Farm.Npc
{
    /// <summary>
    /// NPC가 일정 간격으로 움직이게 관리
    /// </summary>
    public class VisitNpcWaitAniController : MonoBehaviour
    {
        public Animator Ani = null;

        public void EndAni()
        {
            // The int overload excludes the upper bound, so each of the three clips has equal
            // odds.
            int action = UnityEngine.Random.Range(0, 3);

            switch (action)
            {
                case 0:
                    Ani.Play("Wait");
                    break;
                case 1:
                    Ani.Play("Action0");
                    break;
                case 2:
                    Ani.Play("Action1");
                    break;
            }
        }

    }
}
