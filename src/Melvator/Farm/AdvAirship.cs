using System.Collections;
using Melvator.UI;
using Melvator.UI.Large;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The adventure airship. Come flies it in to the dock; while it flies, IsMoving is set and
    /// taps on it are ignored.
    /// </summary>
    public class AdvAirship : MonoBehaviour
    {
        const float FlightSeconds = 3f;

        public Animator animator;

        public bool IsMoving { get; private set; }

        public void SetAnim(string animName)
        {
            if (animator != null)
            {
                animator.Play(animName);
            }
        }

        public void Come()
        {
            gameObject.SetActive(true);
            StartCoroutine(Flying());
        }

        private IEnumerator Flying()
        {
            IsMoving = true;
            SetAnim("Come");
            yield return new WaitForSeconds(FlightSeconds);
            SetAnim("Wait");
            IsMoving = false;
        }

        public void ShowMainUI()
        {
            UIManager.Instance.Open<AdvMainUI>();
        }
    }
}
