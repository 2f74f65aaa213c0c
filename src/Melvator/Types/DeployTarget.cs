/*
 * Names deploy targets; the values are explicit and not in declaration order, for example
 * QA_GLOBAL is 7.
 */
namespace Melvator.Types {
	public enum DeployTarget {
		EDITOR = 0,
		DEV = 1,
		QA = 2,
		CBT = 3,
		PRODUCTION = 4,
		QA_GLOBAL = 7,
		PRODUCTION_GLOBAL = 5,
		QA_GLOBAL_PUB = 8,
		PRODUCTION_GLOBAL_PUB = 6,
		TARGETDUMMY = 9,
	}
}
