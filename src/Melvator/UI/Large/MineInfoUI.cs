/*
 * Help page for the mine, opened from its repair popup; its close button closes only itself.
 */
using UnityEngine;

namespace Melvator.UI.Large
{
    public class MineInfoUI : UIBase
    {
        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
