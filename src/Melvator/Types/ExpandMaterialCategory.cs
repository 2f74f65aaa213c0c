/*
 * Three expansion material categories numbered 0 to 2: basic, HappySecond and Melvator.
 */
namespace Melvator.Types {
	public enum ExpandMaterialCategory {
		Basic = 0,
		HappySecond = 1,
		Melvator = 2,
	}
}
