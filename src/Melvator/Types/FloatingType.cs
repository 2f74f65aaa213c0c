/*
 * Distinguishes a floating menu, value 0, from a floating slot, value 1.
 */
namespace Melvator.Types {
	public enum FloatingType {
		Menu = 0,
		Slot = 1,
	}
}
