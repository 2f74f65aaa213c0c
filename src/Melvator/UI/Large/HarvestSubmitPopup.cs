/*
 * A delegate that receives a selected item id and a count for harvest submission.
 */
namespace Melvator.UI.Large {
	public delegate void HarvestSubmitSelectDelegate(string itemId, int count);
}
