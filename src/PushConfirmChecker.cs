/*
 * Decides when PushConfirmUI asks about push notices: once the farm is ready, until the player has
 * accepted (or, on Android, rejected often enough), and never twice at the same time.
 */
using Melvator.UI;
using Melvator.UnityUtils;

public static class PushConfirmChecker {
	/// <summary>
	/// Set while the popup is open; PushConfirmUI clears it when it closes.
	/// </summary>
	public static bool IsOpened;

	public static void OnInitFarm()
	{
		if (IsOpened || GameSettings.IsEndAskPush)
			return;

		PushConfirmUI ui = UIManager.Instance.Open<PushConfirmUI>();
		if (null == ui)
			return;

		IsOpened = true;
		ui.SetLabel(L.Get("Push.Confirm"));
	}
}
