/*
 * Shows a two-button confirmation dialog. The caller sets the title, body and button labels, and
 * appends its own OK and Cancel handlers to the buttons' click lists. Either button, or the back
 * button, ends in OnClose. OnClose runs at most once, strips every button listener, then fades and
 * scales the dialog out for 0.2 seconds before asking UIManager to close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.UI;
using Melvator;
using Melvator.Action;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Large;


namespace Melvator.UI.small {
    public class ConfirmUI2 : UIBase {
        public UILabel labelText;
        public UILabel labelCancel;
        public UIButton btnCancel;
        public UILabel labelOk;
        public UIButton btnOk;
        public UILabel labelTitle;
        public UILabel labelWarning;
        public UILabel labelDesc;

        /// <summary>
        /// Set by the first OnClose, so later taps or back presses during the fade do nothing.
        /// </summary>
        private bool isClosed = false;

        public string CancelText {
            set { labelCancel.text = value; }
        }

        public string OkText {
            set { labelOk.text = value; }
        }

        /// <summary>
        /// Each assignment appends another delegate rather than replacing earlier ones, so setting
        /// it twice makes both handlers run.
        /// </summary>
        public EventDelegate cancelCallback {
            set { this.btnCancel.onClick.Add(value); }
        }

        public EventDelegate okCallback {
            set { this.btnOk.onClick.Add(value); }
        }

        public override void OnBackBtn() {
            this.OnClose();
        }

        public void OnClose () {
            if (isClosed) {
                return;
            }
            isClosed = true;

			// Clearing both lists stops the caller's handlers from firing again while the dialog
			// is still visible during the fade.
			btnCancel.onClick.Clear ();
			btnOk.onClick.Clear ();

            StartCoroutine(OnCloseCoroutine());
        }

        private IEnumerator OnCloseCoroutine()
        {
            this.GetComponent<TweenScale>().PlayForward();
            // The panel alpha tween lasts as long as the wait below, so the close happens just as
            // the fade ends.
            Holoville.HOTween.HOTween.To(this.gameObject.GetComponent<UIPanel>(), 0.2f, "alpha", 0f, false, Holoville.HOTween.EaseType.Linear, 0f);
            yield return new WaitForSeconds(0.2f);

			UIManager.Instance.Close(this);
        }

        private void Start()
        {
            // Both buttons always close the dialog, alongside whatever handlers callers add.
            this.btnCancel.onClick.Add(new EventDelegate(this.OnClose));
            this.btnOk.onClick.Add(new EventDelegate(this.OnClose));
        }


        public void SetText(string title, string content) {
            this.labelTitle.text = title;
            this.labelText.text = content;
        }

        public void SetBtnText(string okText, string cancelText) {
            this.OkText = okText;
            this.CancelText = cancelText;
        }
    }
}
