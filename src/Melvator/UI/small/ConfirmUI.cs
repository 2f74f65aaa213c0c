/*
 * Two-button confirmation dialog. Callers add their own text and click handlers, and every button
 * press or back press also closes it with a 0.2 second scale and fade.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

namespace Melvator.UI.small
{
    public class ConfirmUI : UIBase
    {
        public UILabel labelText;

        public UILabel labelCancel;
        public UIButton btnCancel;

        public UILabel labelOk;
        public UIButton btnOk;

        public UILabel labelTitle;
        public UILabel labelWarning;

        public UILabel labelDesc;

        private bool isClosed = false;

        public string Text
        {
            set { labelText.text = value; }
        }

        public string CancelText
        {
            set { labelCancel.text = value;}
        }

        public string OkText
        {
            set { labelOk.text = value;}
        }

        /// <summary>
        /// Each set appends rather than replaces, so assigning twice runs both handlers. Handlers
        /// added before Start sit ahead of the closing handler in the list.
        /// </summary>
        public EventDelegate cancelCallback
        {
            set { btnCancel.onClick.Add(value); }
        }

        public EventDelegate okCallback
        {
            set { btnOk.onClick.Add(value); }
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        private void Start()
        {
            btnCancel.onClick.Add(new EventDelegate(OnClose));
            btnOk.onClick.Add(new EventDelegate(OnClose));
        }

        public void OnClose()
        {
            // The flag makes closing run only once, and clearing both button lists stops further
            // clicks during the fade.
            if (isClosed)
                return;

            isClosed = true;

            btnCancel.onClick.Clear();
            btnOk.onClick.Clear();

            StartCoroutine(OnCloseCoroutine());
        }

        private IEnumerator OnCloseCoroutine()
        {
            GetComponent<TweenScale>().PlayForward();
            HOTween.To(gameObject.GetComponent<UIPanel>(), 0.2f, "alpha", (object)0.0f);
            // The wait matches the fade length, so the panel is removed only once it is invisible.
            yield return new WaitForSeconds(0.2f);
            UIManager.Instance.Close(this);
        }
    }
}
