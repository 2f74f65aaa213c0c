/*
 * Eight speed grades, from VERY_FAST at 0 to NO_REDUCE at 7.
 */
using Melvator.UI.Large;

namespace Melvator.Types {
	public enum SocialScoreType {
		VERY_FAST = 0,
		FAST,
		LITTLE_FAST,
		NORMAL,
		LITTLE_SLOW,
		SLOW,
		VERY_SLOW,
		NO_REDUCE,
	}
}
