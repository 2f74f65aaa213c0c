/*
 * Confirmation dialog for a single draw. Show stores the callback; for Cash it writes the price to
 * the cash label and shows only the cash button, and for any other type it uses the ticket label
 * and shows only the ticket button. Buying runs the callback and then closes, while OnClose closes
 * without running it.
 */
using Melvator.Types;
using UnityEngine;

namespace Melvator.UI.small
{
	public class GachaCheckBuyUI : UIBase 
	{
		public UIButton BuyWithCash;
		public UIButton BuyWithTicket;
		public UILabel CashLabel;
		public UILabel TicketLabel;
		
		private EventDelegate callback;

		public void OnClose()
		{
			UIManager.Instance.Close(this, string.Empty);
		}
		
		public void Show(GachaBuyType type, int price, EventDelegate callback)
		{
			this.callback = callback;
			
			if (type == GachaBuyType.Cash)
			{
				this.CashLabel.text = price.ToString();
				this.BuyWithCash.gameObject.SetActive(true);
				this.BuyWithTicket.gameObject.SetActive(false);
			}
			else
			{
				this.TicketLabel.text = price.ToString();
				this.BuyWithCash.gameObject.SetActive(false);
				this.BuyWithTicket.gameObject.SetActive(true);
			}
		}
		
		public void OnGachaBuy()
		{
			if (this.callback != null)
			{
				this.callback.Execute();
			}
			OnClose();
		}
	}
}
