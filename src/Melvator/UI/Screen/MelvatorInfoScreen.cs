/*
 * Melvator info screen pages numbered 0 to 2: basic, level and energy.
 */
namespace Melvator.UI.Screen {
	public enum MelvatorInfoScreen {
		Basic = 0,
		Level = 1,
		Energy = 2,
	}
}
