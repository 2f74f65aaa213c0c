/*
 * Identifies one of two factory tracks, with First as 0 and Second as 1.
 */
namespace Melvator.Types {
	public enum FactoryTrackType {
		First = 0,
		Second = 1
	}
}
