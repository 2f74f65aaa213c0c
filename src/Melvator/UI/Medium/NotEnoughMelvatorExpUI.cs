/*
 * Tells the player a creature lacks experience and offers to dismiss or to open the guide; Init
 * must run first so the stored info screen can be passed on to the guide.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using UnityEngine;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Popup UI - Not enough Melvator exp
    /// </summary>
    public class NotEnoughMelvatorExpUI : UIBase
    {
        MelvatorInfoUI parentUI;
        public void Init(MelvatorInfoUI parentUI)
        {
            this.parentUI = parentUI;
        }
        
        public void ClickOk()
        {
            Close();
        }

        public void OpenMelvatorGuide()
        {
            Close();
            // Closes itself before opening the guide, which shows its first tab and receives the
            // info screen given to Init.
            MelvatorGuideUI ui = UIManager.Instance.Open<MelvatorGuideUI>();
            if( ui != null )
            {
                ui.Show(this.parentUI);
                ui.SelectTab(0);
            }
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
