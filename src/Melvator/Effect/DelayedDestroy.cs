using System.Collections;
using Melvator.Farm;
using UnityEngine;

namespace Melvator.Effect
{
    /// <summary>
    /// 장애물이 부서지는 이펙트. Delay 초 동안 재생한 뒤 받은 경험치(와 오른 레벨)를 알리고 스스로 사라진다.
    /// </summary>
    public class DelayedDestroy : MonoBehaviour
    {
        public float Delay = 2f;

        private int exp;
        private int level;

        public void SetExp(int exp, int level)
        {
            this.exp = exp;
            this.level = level;
        }

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(Delay);
            User.Instance.EventEarnExp(gameObject, exp, level);
            Destroy(gameObject);
        }
    }
}
