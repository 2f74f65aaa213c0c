/*
 * Controls the farm object for the monthly event quest. It is active only when the user owns the
 * facility with Define.SpecialStorageId, and it plays a progress or complete animation a second
 * after being drawn. It squashes on press, and on click it opens EventQuestMonthlyUI while the
 * quest still has rewards to claim.
 */
using Holoville.HOTween;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using System.Collections;
using UnityEngine;

namespace Melvator.Farm
{
    public class EventQuestMonthlyObject : MonoBehaviour
    {
        private Animator ani;

        /// <summary>
        /// Time of the last floating message; messages appear at most once every three seconds, so
        /// a second click 1.5 seconds after the first shows nothing.
        /// </summary>
        private float msgTime = 0.0f;

        void Awake()
        {
            ani = gameObject.GetComponentInChildren<Animator>();
        }

        public void DrawMonthlyQuestObject()
        {
            Schema.UserSchema US = Farm.Instance.user;

            bool exist = US.IsFacilityExist(Define.SpecialStorageId);

            gameObject.SetActive(exist);

            // The animation starts only when Awake found an Animator, the object is active and
            // quest data exists, so UpdateAnimation can read EventQuestMonthly without a null
            // check.
            if (null != ani && true == exist && null != US.EventQuestMonthly)
                StartCoroutine(UpdateAnimation());
        }

        private IEnumerator UpdateAnimation()
        {
            yield return new WaitForSeconds(1f);

            Struct.EventQuestMonthlyInfo eqmInfo = Farm.Instance.user.EventQuestMonthly;

            string AniTrigger = eqmInfo.IsRewardReceivedAll() ? "complete" : "progress";

            ani.SetTrigger(AniTrigger);
        }

        public void OnPress(bool press)
        {
            if (false == press) return;

            Vector3 p = transform.localScale;

            // Both tweens use absolute values: y goes to 0.8 over 0.2 seconds, then, after a 0.2
            // second delay, back to 1 over 0.6 seconds, whatever y was before.
            HOTween.To(transform, 0.2f, "localScale", new Vector3(p.x, 0.8f, p.z), false, EaseType.EaseOutCirc, 0.0f);
            HOTween.To(transform, 0.6f, "localScale", new Vector3(p.x, 1f, p.z), false, EaseType.EaseOutBounce, 0.2f);
        }

        public void OnClick()
        {
            if (Farm.Instance.EditModeMgr.IsOnEditMode()) return;

            // While visiting another farm the quest never opens; a message appears only when the
            // visited farm lacks the special storage.
            if (User.Instance.IsVisiting)
            {
                if (false == User.Instance.IsFacilityExist(Define.SpecialStorageId))
                {
                    if (Time.time - msgTime > 3f)
                    {
                        FloatingMessage.Create(L.Get("Msg.BuySpecialStorage"));
                        msgTime = Time.time;
                    }
                }
                return;
            }

            if (null == User.Instance.EventQuestMonthly || true == User.Instance.EventQuestMonthly.IsRewardReceivedAll())
            {
                if (Time.time - msgTime > 3f)
                {
                    FloatingMessage.Create(L.Get("Msg.EventQuestMonthlyComplete"));
                    msgTime = Time.time;
                }
                return;
            }

            UIManager.Instance.Open<EventQuestMonthlyUI>();
        }
    }
}
