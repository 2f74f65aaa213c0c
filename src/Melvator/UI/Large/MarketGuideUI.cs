/*
 * Help page for the market. On start it fills its timer label with a fixed interval, formatted
 * like the market's live countdown, and its close button closes only itself.
 */
using UnityEngine;

using Melvator.Data;
using Melvator.Model;
using Melvator.Util;

namespace Melvator.UI.Large
{
	public class MarketGuideUI : UIBase
	{
		public UILabel LabelTimer;
		
		public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
		
		void Start()
		{
			var interval = 4980;
			if(LabelTimer != null)
			{
				LabelTimer.text = L.Format("Pamphlet.Timer", Timer.ToString(interval));
			}
		}
	}
}
