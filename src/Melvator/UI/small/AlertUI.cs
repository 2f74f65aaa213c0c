using UnityEngine;

namespace Melvator.UI.small
{
    /// <summary>
    /// One-button message dialog: shows a text, and the OK button (or back) runs the caller's
    /// callback, if any, and closes it.
    /// </summary>
    public class AlertUI : UIBase
    {
        public UILabel labelText;
        public UILabel labelOk;
        public UIButton btnOk;

        public void Show(string message, EventDelegate callback = null)
        {
            labelText.text = message;
            labelOk.text = L.Get("Btn.Ok");

            btnOk.onClick.Clear();
            if (callback != null)
            {
                btnOk.onClick.Add(callback);
            }
            btnOk.onClick.Add(new EventDelegate(Close));
        }

        public override void OnBackBtn()
        {
            EventDelegate.Execute(btnOk.onClick);
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
