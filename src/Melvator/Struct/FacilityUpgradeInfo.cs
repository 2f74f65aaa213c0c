/*
 * Upgrade levels of one facility, with one counter for each of the four upgrade types. Helpers
 * read a level by type, find which counter rose between two snapshots, and turn a level into its
 * effect size using settings. FacilityModel reads the ReduceTime effect as a percentage cut from
 * production time.
 */
using Melvator.Data;
using Melvator.Log;
using Melvator.Types;

namespace Melvator.Struct
{
    public class FacilityUpgradeInfo
    {
        public int IncreaseGameMoneyRewardLevel;
        public int IncreaseExpRewardLevel;
        public int ReduceTimeLevel;
        public int IncreaseSlotLevel;

        public FacilityUpgradeInfo()
        {
            IncreaseGameMoneyRewardLevel = 0;
            IncreaseExpRewardLevel = 0;
            ReduceTimeLevel = 0;
            IncreaseSlotLevel = 0;
        }
        /// <summary>
        /// The total adds one to the sum of the counters, so a fresh record reports 1 and levels 2,
        /// 1, 0, 0 report 4.
        /// </summary>
        public int TotalLevel
        {
            get { return IncreaseGameMoneyRewardLevel + IncreaseExpRewardLevel + ReduceTimeLevel + IncreaseSlotLevel + 1; }
        }

        public int GetUpgradeLevel(FacilityUpgradeType type)
        {
            switch (type)
            {
                case FacilityUpgradeType.IncreaseGameMoneyReward:
                    return IncreaseGameMoneyRewardLevel;
                case FacilityUpgradeType.IncreaseExpReward:
                    return IncreaseExpRewardLevel;
                case FacilityUpgradeType.ReduceTime:
                    return ReduceTimeLevel;
                case FacilityUpgradeType.IncreaseSlot:
                // Any type other than the first three, including unknown values, reads the slot
                // level.
                default:
                    return IncreaseSlotLevel;
            }
        }

        /// <summary>
        /// Compares with the earlier snapshot in a fixed order and reports only the first counter
        /// that rose. If none rose, it logs an error and returns IncreaseGameMoneyReward, the same
        /// value as a real game-money upgrade.
        /// </summary>
        public FacilityUpgradeType GetUpgradedType(FacilityUpgradeInfo before)
        {
            if (before.IncreaseGameMoneyRewardLevel < IncreaseGameMoneyRewardLevel)
            {
                return FacilityUpgradeType.IncreaseGameMoneyReward;
            }
            else if (before.IncreaseExpRewardLevel < IncreaseExpRewardLevel)
            {
                return FacilityUpgradeType.IncreaseExpReward;
            }
            else if (before.ReduceTimeLevel < ReduceTimeLevel)
            {
                return FacilityUpgradeType.ReduceTime;
            }
            else if (before.IncreaseSlotLevel < IncreaseSlotLevel)
            {
                return FacilityUpgradeType.IncreaseSlot;
            }
            Logger.Instance.LogError("Facility Upgrade", "not upgraded");
            return FacilityUpgradeType.IncreaseGameMoneyReward;
        }

        /// <summary>
        /// The effect is the level times a per-level setting. For example, ReduceTime level 3 with
        /// the default 2 gives 6, which CalcProductionTime applies as 6%. Unknown types have no
        /// effect.
        /// </summary>
        public int GetUpgradeEffect(FacilityUpgradeType type)
        {
            switch (type)
            {
                case FacilityUpgradeType.IncreaseGameMoneyReward:
                    return IncreaseGameMoneyRewardLevel * SettingData.GetSettingValueAsInteger("FacilityUpgradeGameMoneyEffect", 3);
                case FacilityUpgradeType.IncreaseExpReward:
                    return IncreaseExpRewardLevel * SettingData.GetSettingValueAsInteger("FacilityUpgradeExpEffect", 3);
                case FacilityUpgradeType.ReduceTime:
                    return ReduceTimeLevel * SettingData.GetSettingValueAsInteger("FacilityUpgradeTimeReduceEffect", 2);
                case FacilityUpgradeType.IncreaseSlot:
                    return IncreaseSlotLevel * SettingData.GetSettingValueAsInteger("FacilityUpgradeSlotEffect", 1) ;
                default:
                    return 0;
            }
        }
    }
}
