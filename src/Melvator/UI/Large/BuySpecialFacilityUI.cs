/*
 * Asks whether to buy a locked special facility, with OK and Cancel buttons that both close the
 * popup through a scale-and-fade animation. Callers attach their own click handlers through the
 * write-only OkCallback and CancelCallback properties. BuyResourceInit instead stores purchase
 * data and makes OK open BuyResourceUI with that data. While the popup is open, a coroutine
 * refreshes the remaining-time label every second until the time text is empty, then shows the
 * fallback label in its place.
 */
using Holoville.HOTween;
using Melvator.Data;
using Melvator.UI.small;
using Melvator.Util;
using System.Collections;
using UnityEngine;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 정원 잠금해제를 위해 구매를 물어보는 UI.
    /// </summary>
    public class BuySpecialFacilityUI : UIBase
    {
        public UIButton btnOk; // 확인버튼
        public UIButton btnCancel; // 닫기버튼
        public UILabel timeLabel; // 시간표시라벨
        public UILabel trophyQuestNullLabel; // 시간표시라벨이 없을시 사용되는 라벨

        private bool isClosed = false;

        /// <summary>
        /// Each assignment appends another handler and never replaces one, so assigning twice makes
        /// both handlers run.
        /// </summary>
        public EventDelegate OkCallback
        {
            set
            {
                btnOk.onClick.Add(value);
            }
        }

        public EventDelegate CancelCallback
        {
            set
            {
                btnCancel.onClick.Add(value);
            }
        }

        /// <summary>
        /// OnClose is attached here, so on a click it runs after any handlers added before Start.
        /// </summary>
        private void Start()
        {
            btnCancel.onClick.Add(new EventDelegate(OnClose));
            btnOk.onClick.Add(new EventDelegate(OnClose));

            if (trophyQuestNullLabel != null)
            {
                trophyQuestNullLabel.gameObject.SetActive(false);
            }

            StartCoroutine(TimeCoroutine());
        }
        #region UI처리

        IEnumerator TimeCoroutine()
        {
            // The loop ends if the label is destroyed or the time string becomes empty; while text
            // is present, it is refreshed once a second.
            while (timeLabel != null)
            {
                timeLabel.text = StaticObjects.Instance.EventQuestMonthlyRemainTimeStr;
                if (string.IsNullOrEmpty(timeLabel.text))
                {
                    timeLabel.gameObject.SetActive(false);
                    if (trophyQuestNullLabel != null)
                    {
                        trophyQuestNullLabel.gameObject.SetActive(true);
                    }
                    break;
                }
                yield return new WaitForSeconds(1);
            }
        }

        IEnumerator OnCloseCoroutine ()
        {
            // The scale tween and the 0.2 second alpha fade run together, and Close waits the same
            // 0.2 seconds so the panel is closed only after the fade ends.
            GetComponent<TweenScale>().PlayForward();
            HOTween.To(gameObject.GetComponent<UIPanel>(), 0.2f, "alpha", 0f, false, EaseType.Linear, 0f);
            yield return new WaitForSeconds(0.2f);

            UIManager.Instance.Close(this, string.Empty);
        }

        /// <summary>
        /// isClosed makes this run once. Clearing both click lists stops every handler, caller
        /// callbacks included, from firing on further clicks during the fade.
        /// </summary>
        public void OnClose()
        {
            if (isClosed)
                return;
            isClosed = true;
            btnCancel.onClick.Clear();
            btnOk.onClick.Clear();
            StartCoroutine(OnCloseCoroutine());
        }

        public override void OnBackBtn()
        {
            OnClose();
        }
        #endregion

        #region BuyResourceUI호출함수

        private string dataId = string.Empty;
        private BuyResourceUI.CallbackDelegate okCallback;
        private BuyResourceUI.CallbackDelegate failCallback;
        private int needPrice;

        /// <summary>
        /// Must be called before OK is clicked; the stored values are forwarded to BuyResourceUI.
        /// </summary>
        public void BuyResourceInit(string dataId, BuyResourceUI.CallbackDelegate okCallback, BuyResourceUI.CallbackDelegate failCallback, int needPrice)
        {
            this.dataId = dataId;
            this.okCallback = okCallback;
            this.failCallback = failCallback;
            this.needPrice = needPrice;
            OkCallback = new EventDelegate(BuyResourceSetInfo);
        }

        private void BuyResourceSetInfo()
        {
            // Opening may fail and return null, in which case nothing is shown. Otherwise the
            // price is shown and the stored id and callbacks are passed on.
            var ui = UIManager.Instance.Open<BuyResourceUI>();
            if (null != ui)
            {
                ui.Show("10100000", needPrice, "Farm.Facility");
                ui.SetInfo(dataId, okCallback, failCallback);
            }
        }
        #endregion
    }
}
