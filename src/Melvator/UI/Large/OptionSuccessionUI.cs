/*
 * Closes itself and, when SetBackToOption was called first, reopens OptionUI before closing.
 */
using UnityEngine;
using Melvator.Action;
using Melvator.GameAction.User;
using Melvator.UI.small;
using Melvator.UI.Screen;

namespace Melvator.UI.Large {
	public class OptionSuccessionUI : Melvator.UI.UIBase {
		/// <summary>
		/// False until SetBackToOption is called, and never cleared here.
		/// </summary>
		private bool backToOption;

		public void SetBackToOption(){
            backToOption = true;
        }

		public override void OnBackBtn() {
			this.OnClose();
		}

		public void OnClose () {
            if(backToOption){
                UIManager.Instance.Open<OptionUI>();
            }
			UIManager.Instance.Close (this);
		}
	}

}
