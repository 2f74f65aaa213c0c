/*
 * Holds the UI references and product fields of one cash shop row and has no behaviour of its own.
 * CashShopEventUI writes the event bonus ticket count into LabelBonusTicketCount when
 * CashShopEventPanel is assigned.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Action;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;


namespace Melvator.UI.Slot
{
	public class CashShopSlot : MonoBehaviour
	{
		public UILabel labelName;
		public UILabel labelCount;
		public GameObject IconPrice;
		public UILabel labelPrice;
		public UILabel labelBonus;

		public GameObject cashGoods;
		public UILabel labelImpossible;
		public GameObject EventIcon;

		public string productId;
		public int index;
		public int amount;

        //EventCashShop
        public GameObject CashShopEventPanel;
        public UILabel LabelBonusTicketCount;
	}
}
