/*
 * Warning popup that shows its high-level widget and can attach a callback to the OK button. Close
 * hands the popup back to UIManager.
 */
using Melvator.UI;
using UnityEngine;

namespace Melvator.UI.small
{
    public class ResourcesWarningUI : UIBase
    {
        public GameObject HighLevelWidget;
        public GameObject LowlevelWidget;

        public UIButton Btnok;

        public void Show(EventDelegate callback = null)
        {
            HighLevelWidget.SetActive(true);
            if(callback != null)
            {
                // Each Show call with a callback adds another entry to onClick, so calling Show
                // twice runs both callbacks on one click.
                Btnok.onClick.Add(callback);
            }
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
