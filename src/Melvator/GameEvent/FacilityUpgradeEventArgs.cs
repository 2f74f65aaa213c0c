/*
 * Event arguments reporting a facility upgrade: the facility data id, the FacilityUpgradeInfo
 * passed in as UpgradeBefore, and whether the upgrade succeeded.
 */
using System;
using Melvator.Struct;

namespace Melvator.GameEvent
{
    public class FacilityUpgradeEventArgs : EventArgs
    {
        public FacilityUpgradeEventArgs(string dataId, FacilityUpgradeInfo upgradeBefore, bool success)
        {
            this.DataId = dataId;
            this.UpgradeBefore = upgradeBefore;
            this.Success = success;
        }

        public string DataId
        {
            get;
            set;
        }

        public FacilityUpgradeInfo UpgradeBefore
        {
            get;
            set;
        }

        public bool Success
        {
            get;
            set;
        }
    }
}
