using UnityEngine;
using Melvator.UI;
using Melvator.Sound;

namespace Melvator.UI {
	/// <summary>
	/// Base for menus: the back button closes the menu through UIManager, and subclasses may
	/// override the hooks and canLayered.
	/// </summary>
	public class UIBase : MonoBehaviour {
		public virtual void OnCloseUI() {
    
		}
		public virtual void OnBackBtn() {
			UIManager.Instance.Close(this, string.Empty);
		}
		public virtual bool canLayered {get{ return true;}}
	}
}
