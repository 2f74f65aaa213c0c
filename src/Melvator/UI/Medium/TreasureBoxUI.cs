/*
 * Box-opening confirmation that shows a cash amount. Opening the box closes the popup and runs the
 * ok delegate, while the close button or back key closes it and runs the cancel delegate.
 */
using System.Runtime.Remoting.Contexts;
using UnityEngine;
using Melvator.Util;
using Melvator.Data;

namespace Melvator.UI.Medium
{
    public class TreasureBoxUI : UIBase
    {
        public UILabel LabelCashAmount;

        private EventDelegate okCallback;
        private EventDelegate cancelCallback;

        /// <summary>
        /// The back key behaves as cancel.
        /// </summary>
        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);

            if (cancelCallback != null)
            {
                cancelCallback.Execute();
            }
        }

        /// <summary>
        /// Stores both delegates for later use. Either may be null, in which case that button only
        /// closes the popup.
        /// </summary>
        public void Show(int cashAmount, EventDelegate okCallback, EventDelegate cancelCallback)
        {
            this.okCallback = okCallback;
            this.cancelCallback = cancelCallback;
            LabelCashAmount.text = cashAmount.ToString();
        }

        public void OnOpenBox()
        {
            UIManager.Instance.Close(this);

            if (okCallback != null)
            {
                okCallback.Execute();
            }
        }
    }
}
