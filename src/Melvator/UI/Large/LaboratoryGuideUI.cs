/*
 * Help page for the laboratory, whose close button closes only itself.
 */
using UnityEngine;

namespace Melvator.UI.Large
{
    public class LaboratoryGuideUI : UIBase
	{
		public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
	}
}
