/*
 * Declares a parameterless void callback delegate for floating UI actions.
 */
using Melvator.Types;

namespace Melvator.UI.FloatingUI {
	public delegate void UICallback();
}
