/*
 * Push notification kinds: custom at 0, then follow and three help kinds at 1 to 4.
 */
namespace Melvator.Types {
	public enum PushNotificationTypes {
		CUSTOM = 0,

		FOLLOW,
		HELPTREE,
		HELPADV,
		HELPNPCQUEST,
	}
}
