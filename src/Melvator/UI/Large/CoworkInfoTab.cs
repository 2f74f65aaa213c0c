/*
 * Cowork info screen tabs: information, reward, ranking and last result.
 */
namespace Melvator.UI.Large {
	public enum CoworkInfoTab {
		Information = 0,
		Reward = 1,
		Ranking = 2,
		LastResult = 3,
	}
}
