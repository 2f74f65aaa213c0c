/*
 * Asks the player to confirm a cash purchase for a creature. Show writes the text and the price;
 * OnBuy runs the caller's callback and closes, OnClose closes without running it.
 */
using UnityEngine;

namespace Melvator.UI.small
{
    public class MelvatorCheckCashUI : UIBase
    {
        public UILabel LabelText;
        public UILabel LabelCash;

        private EventDelegate callback;

        public void Show(string text, int cash, EventDelegate callback)
        {
            this.callback = callback;
            LabelText.text = text;
            LabelCash.text = cash.ToString();
        }

        public void OnBuy()
        {
            if (callback != null)
            {
                callback.Execute();
            }
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
