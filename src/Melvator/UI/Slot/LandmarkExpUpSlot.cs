/*
 * Scroll-list entry for one stored decoration; a tap asks LandmarkExpUpUI.OnSelect and shows the
 * check mark only if it reports a new selection.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.UI.Large;

namespace Melvator.UI.Slot
{
	public class LandmarkExpUpSlot : ScrollListItem 
	{
		public LandmarkExpUpUI MainUI;
		public string Id;
		
		public UISprite IconDeco;
		public UISprite IconCheck;

		public void OnClick()
		{
			bool result = MainUI.OnSelect(Id);
			IconCheck.gameObject.SetActive(result);
		}
	}
}
