/*
 * Gift box kinds from Minimum to Big plus Deco; Count is 5, the number of kinds before it.
 */
namespace Melvator.Types {
	public enum GiftBoxType {
		Minimum = 0,
		Small = 1,
		Medium = 2,
		Big = 3,
		Deco = 4,
		
		Count = 5,
	}
}
