/*
 * Reward object kinds. Deco is an alias of Facility, so both equal 0.
 */
namespace Melvator.Types {
	public enum ObjectType {
		Facility = 0,
		Item = 1,
		Cash = 2,
		Currency = 3,
		Exp = 4,
		Various = 5,	// 복합
		Deco = Facility,	// 장식 보상
	}
}
