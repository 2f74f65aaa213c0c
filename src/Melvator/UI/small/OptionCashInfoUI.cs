/*
 * Shows the player's paid, free and total currency counts, read once from the user info in Start
 * and not refreshed while the screen is open.
 */
using UnityEngine;
using Melvator.UI;
using Melvator;
using Melvator.Action;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.Model;

namespace Melvator.UI.small {
    public class OptionCashInfoUI : UIBase  {
        public UILabel LabelCountPaidCash; //유료 큐르플레이
        public UILabel LabelCountFreeCash; //무료 큐르플레이
        public UILabel LabelCountTotal; //큐르플레이 중 보유

        private void Start () {
            var user = Farm.User.Instance.Info;
            LabelCountPaidCash.text = user.PaidCash.ToString ();
            LabelCountFreeCash.text = user.FreeCash.ToString ();
            // The total is read from its own field rather than summed from the two counts above.
            LabelCountTotal.text = user.Cash.ToString ();
        }

        public void Close () {
            UIManager.Instance.Close(this);
        }
    }
}
