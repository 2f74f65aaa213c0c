/*
 * A confirmation window for paying to finish the running adventure. Show stores the action to run
 * on confirm, hides the incomplete-state texts when a reward is already set, and starts a
 * once-per-second loop. The loop redraws the remaining time and its cash cost and closes the
 * window when the time runs out. OnDash runs the stored action and closes.
 */
using System.Collections;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;
using Melvator.UI.Large;

namespace Melvator.UI.Medium
{
    public class AdvDashUI : UIBase
    {
        public GameObject LabelTitleInComplete;
        public GameObject LabelTextInComplete;
        public UILabel LabelRemainTime;
        public UILabel LabelCash;
        public GameObject LabelBtnInComplete;
        public UILabel LabelInstantComplete;

        AdvMainUI ui;
        EventDelegate callback;


        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Show(EventDelegate callback)
        {
            this.callback = callback;

            // The adventure counts as complete once a QP reward or a special reward has been set.
            bool completedAll = (User.Instance.AdvQuest.RewardQPComplete > 0 || User.Instance.AdvQuest.RewardSpecialComplete != null);

            LabelTitleInComplete.SetActive(!completedAll);
            LabelTextInComplete.SetActive(!completedAll);
            LabelBtnInComplete.SetActive(!completedAll);

            StartCoroutine(ShowCoroutine());
        }


        IEnumerator ShowCoroutine()
        {
            // Waits one frame before the first update.
            yield return null;

            // Polls the shared remaining time every second. When the computed cost is zero, the
            // instant-complete label replaces the cash label.
            while (StaticObjects.Instance.AdvRemainTime > 0)
            {
                long remainTime = StaticObjects.Instance.AdvRemainTime;
                LabelRemainTime.text = Timer.ToString(remainTime);

                int cashAmount = Calculator.TimeToCashValue((int)remainTime);

                LabelCash.gameObject.SetActive(cashAmount > 0);
                LabelInstantComplete.gameObject.SetActive(cashAmount <= 0);

                if (cashAmount > 0)
                    LabelCash.text = cashAmount.ToString();

                yield return new WaitForSeconds(1);
            }

            // Closes by itself when the adventure time reaches zero.
            OnClose();
        }


        /// <summary>
        /// The stored action runs first, and only then does the window close.
        /// </summary>
        public void OnDash()
        {
            if (callback != null)
                callback.Execute();

            OnClose();
        }
    }
}
