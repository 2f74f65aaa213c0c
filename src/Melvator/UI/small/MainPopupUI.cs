/*
 * The title screen's own popup (movie skip, quit, login failure, update and maintenance notices).
 * Init sets the texts and which of the two buttons show; SetCallback puts the caller's handler on
 * each button. A click hides the popup before the handler runs, so a handler may show it again,
 * unless Init asked it to stay open (an update the player can't skip).
 */
using UnityEngine;

namespace Melvator.UI.small {
    public class MainPopupUI : MonoBehaviour {
        public UILabel labelTitle;
        public UILabel labelText;
        public UIButton btnFirst;
        public UILabel labelFirst;
        public UIButton btnSecond;
        public UILabel labelSecond;

        private bool keepOpen;

        public void Init(string title, string text, bool showFirst, bool showSecond, string firstText, string secondText, bool keepOpen = false) {
            this.keepOpen = keepOpen;
            labelTitle.text = title;
            labelText.text = text;
            btnFirst.gameObject.SetActive(showFirst);
            labelFirst.text = firstText;
            btnSecond.gameObject.SetActive(showSecond);
            labelSecond.text = secondText;
        }

        public void SetCallback(EventDelegate firstCallback, EventDelegate secondCallback) {
            SetButton(btnFirst, firstCallback);
            SetButton(btnSecond, secondCallback);
        }

        private void SetButton(UIButton button, EventDelegate callback) {
            button.onClick.Clear();
            button.onClick.Add(new EventDelegate(OnClickButton));
            if (callback != null) {
                button.onClick.Add(callback);
            }
        }

        private void OnClickButton() {
            if (!keepOpen) {
                gameObject.SetActive(false);
            }
        }
    }
}
