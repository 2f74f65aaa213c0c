namespace Melvator.Farm.Unit
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 농장을 걸어 다니는 캐릭터(가축, 멜베이터)의 공통 부분. Move 는 목적지로 한 걸음 옮기며,
    /// 같은 무리(neighbors)와 반경(radius)이 겹치면 무게(weight)가 가벼운 쪽이 더 비켜선다.
    /// </summary>
    public class FarmUnit : MonoBehaviour
    {
        /// <summary>
        /// 지금 돌고 있는 상태 코루틴의 이름.
        /// </summary>
        public string currentState;
        public List<FarmUnit> neighbors;
        public float minMoveDistance;
        public float radius;
        public float moveSpeed;
        public float turnSpeed;
        public float weight = 1f;

        protected Animator animator;

        public void SetAnimator(Animator animator)
        {
            this.animator = animator;
        }

        public virtual void PlayAni(string aniName)
        {
            if (this.animator != null)
            {
                this.animator.Play(aniName);
            }
        }

        /// <summary>
        /// 목적지까지 minMoveDistance 보다 멀면 moveSpeed 로 한 프레임만큼 걷고 true, 도착했으면 false.
        /// </summary>
        public bool Move(Vector3 dest)
        {
            Vector3 pos = base.transform.position;
            Vector3 toDest = dest - pos;
            toDest.y = 0f;
            if (toDest.magnitude <= this.minMoveDistance)
            {
                return false;
            }
            Vector3 dir = toDest.normalized;
            if (this.neighbors != null)
            {
                for (int i = 0; i < this.neighbors.Count; i++)
                {
                    FarmUnit other = this.neighbors[i];
                    if (other == null || other == this)
                    {
                        continue;
                    }
                    Vector3 away = pos - other.transform.position;
                    away.y = 0f;
                    float distance = away.magnitude;
                    if (distance > 0f && distance < this.radius + other.radius)
                    {
                        dir += away.normalized * (other.weight / (this.weight + other.weight));
                    }
                }
                dir.y = 0f;
                dir = dir.normalized;
            }
            base.transform.position = pos + dir * this.moveSpeed * Time.deltaTime;
            return true;
        }
    }
}
