using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.UI.Large {

	/// <summary>
	/// What AdvMainUI does on each of its events, for the quest it shows.
	/// </summary>
	public abstract class AdvMainUIHelper {
		protected AdvMainUI MainUI;
		protected AdvInfo info;

		protected AdvMainUIHelper(AdvMainUI ui, AdvInfo info) {
			this.MainUI = ui;
			this.info = info;
		}

		public abstract void onStart();

		public abstract void onSelect(int index, bool isHelpCompleted);

		public abstract void onHelp(int selectedIndex);

		public abstract void onComplete();

		public abstract void onPartlyCompleteCallback(Dictionary<string, int> material);
	}
}
