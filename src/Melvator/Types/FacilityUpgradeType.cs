/*
 * Four upgrade effects: game money reward, experience reward, reduced time and extra slot.
 */
namespace Melvator.Types {
	public enum FacilityUpgradeType {
		IncreaseGameMoneyReward = 0,
		IncreaseExpReward = 1,
		ReduceTime = 2,
		IncreaseSlot = 3,
	}
}
