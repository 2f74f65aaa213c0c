/*
 * Confirmation dialog for a multi-item draw. Show sets the price and stores the callback; buying
 * runs that callback and then closes, while OnClose only closes.
 */
using UnityEngine;

namespace Melvator.UI.small
{
	public class GachaCheckBuyManyUI : UIBase {
		public UILabel LabelCashCount;

		private EventDelegate callback;

		public void OnClose()
		{
			UIManager.Instance.Close(this, string.Empty);
		}

		public void Show(int price, EventDelegate callback)
		{
			this.callback = callback;
			this.LabelCashCount.text = price.ToString();
		}

		public void OnGachaBuy()
		{
			if (this.callback != null)
			{
				this.callback.Execute();
			}
			this.OnClose();
		}
	}
}
