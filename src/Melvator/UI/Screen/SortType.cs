/*
 * Sort orders numbered 0 to 2: Default, PriceIncr and PriceDecr.
 */
namespace Melvator.UI.Screen {
	public enum SortType {
		Default = 0,
		PriceIncr = 1,
		PriceDecr = 2,
	}
}
