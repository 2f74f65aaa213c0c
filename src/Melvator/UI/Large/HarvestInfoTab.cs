/*
 * Harvest info screen tabs, numbered implicitly 0 to 3 in declaration order.
 */
namespace Melvator.UI.Large {
	public enum HarvestInfoTab {
		Information = 0,
		Reward,
		Ranking,
		LastResult
	}
}
