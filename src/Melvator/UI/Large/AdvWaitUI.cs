/*
 * Shows the waiting screen for an adventure in progress: the distinct items the current quest
 * orders, a countdown, and the cash price to finish at once. Start fills the item icons, then each
 * second reads the remaining time kept in StaticObjects and converts it to a cash price, closing
 * every UI once it reaches zero. The dash button opens a confirmation dialog whose callback sends
 * an instant-completion request. On success the airship is called back and this screen closes.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Adv;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class AdvWaitUI : UIBase
    {
        public UIGrid GridNextItem;

        public List<UISprite> NextItems;

        public UILabel LabelRemainTime;
        public UILabel LabelCashPrice;
        public UILabel LabelInstantComplete;
        public GameObject BtnDash;
        public GameObject LabelBtnComplete;
        public GameObject LabelBtnInComplete;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            // 이전 시나리오 성공여부 체크
            AdvInfo quest = User.Instance.AdvQuest;
            // The previous run counts as a success when it gave a QP reward or a special reward.
            bool isPrevQuestSuccess = (quest.RewardQPComplete > 0) || quest.RewardSpecialComplete != null;

            LabelBtnComplete.SetActive(isPrevQuestSuccess);
            LabelBtnInComplete.SetActive(isPrevQuestSuccess == false);

            List<string> items = new List<string>();

            // Keeps each DataId once, in first-seen order: orders A, B, A give A, B.
            for (int i = 0; i < quest.Orders.Count; ++i)
            {
                if (items.Contains(quest.Orders[i].DataId)) continue;
                items.Add(quest.Orders[i].DataId);
            }

            // Icons beyond the item count are hidden, and items beyond the number of icons are not
            // shown.
            for (int i = 0; i < NextItems.Count; ++i)
            {
                NextItems[i].gameObject.SetActive(i < items.Count);

                if (i < items.Count)
                    UIHelper.SetItemIcon(NextItems[i], items[i]);
            }

            GridNextItem.Reposition();

            yield return null;

            // The remaining time is only read here, never reduced. If it is already zero, every UI
            // closes after one frame.
            while (StaticObjects.Instance.AdvRemainTime > 0)
            {
                long remainTime = StaticObjects.Instance.AdvRemainTime;
                LabelRemainTime.text = Timer.ToString(remainTime);

                int cashAmount = Calculator.TimeToCashValue((int)remainTime);

                // A price of 0 shows the instant-complete label instead of a number.
                LabelCashPrice.gameObject.SetActive(cashAmount > 0);
                LabelInstantComplete.gameObject.SetActive(cashAmount <= 0);

                if (cashAmount > 0)
                    LabelCashPrice.text = cashAmount.ToString();

                yield return new WaitForSeconds(1f);
            }

            UIManager.Instance.CloseAll();
        }

        /// <summary>
        /// Restarts a background tween from its start. The first time its start x is at or below
        /// 420, the start moves 1470 to the right and the duration doubles, so 400 becomes 1870.
        /// Because the start is changed permanently, later calls no longer shift it.
        /// </summary>
        public void RefreshBg(UITweener tween)
        {
            if (tween == null)
                return;

            var pos = (TweenPosition)tween;
            Vector3 from = pos.from;

            if (from.x <= 420f)
            {
                pos.from = new Vector3(from.x + 1470f, from.y, from.z);
                pos.duration = pos.duration * 2;
            }

            var trans = tween.gameObject.transform;
            trans.localPosition = new Vector3(pos.from.x, trans.localPosition.y, trans.localPosition.z);
            pos.ResetToBeginning();
            pos.PlayForward();
        }

        public void OnDash()
        {
            // Dashing is refused while the airship is moving.
            if (Farm.Farm.Instance.AdvManager.AdvAirship.IsMoving)
            {
                AlertUI ui = UIManager.Instance.Open<AlertUI>();
                if (ui != null) ui.Show(L.Get("Adv.Wait.Leave"));
                return;
            }

            AdvDashUI dashUI = UIManager.Instance.Open<AdvDashUI>();
            if (dashUI != null) dashUI.Show(new EventDelegate(OnDashCallback));

            FarmUI.Instance.questList.UpdateAdv();
        }

        private void OnDashCallback()
        {
            // The busy flag is set before the request and cleared in both the success and failure
            // callbacks.
            StaticObjects.Instance.IsAdvDoingAction = true;
            StartCoroutine(OnDashCoroutine());
        }

        private IEnumerator OnDashCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            long now = Timer.GetTimestamp();
            // Sends the start time minus now, cast to int, as the remaining time for the
            // instant-completion request.
            int remains = (int)(User.Instance.AdvQuest.StartedAt - now);

            ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest>(
                new AdvInstanceCallAction(User.Instance.Context, remains) { GameObject = this.gameObject });
            yield return helper.StartCoroutine(delegate(ResponseAdvQuest response)
            {
                StaticObjects.Instance.IsAdvDoingAction = false;
                UIManager.Instance.HideIndicator();

                Farm.Farm.Instance.AdvManager.AdvAirship.Come();
                OnClose();
                return true;
            }, delegate(ResponseAdvQuest response)
            {
                StaticObjects.Instance.IsAdvDoingAction = false;
                UIManager.Instance.HideIndicator();
                return false;
            });
        }

    }
}
