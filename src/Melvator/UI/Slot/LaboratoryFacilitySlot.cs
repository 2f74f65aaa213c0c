/*
 * One factory in the laboratory list: icon, name and upgrade level. A factory the player has not
 * placed yet (level 0) is shown locked; an owned one opens its effect list when tapped. The slot
 * of the facility just upgraded marks the change from its level before.
 */
using UnityEngine;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI.Middle;

namespace Melvator.UI.Slot
{
	public class LaboratoryFacilitySlot : ScrollListItem
	{
		public UISprite IconFacility;
		public UILabel LabelName;
		public UILabel LabelLevel;
		public GameObject Locked;
		public GameObject LevelUpMark;

		private FacilityModel facility;

		public void Init(int index, FacilityModel facility, FacilityUpgradeInfo upgradeInfoBefore, string selectedFacilityDataId)
		{
			this.Index = index;
			this.facility = facility;

			bool isOwned = facility.Level > 0;
			int totalLevel = facility.UpgradeInfo != null ? facility.UpgradeInfo.TotalLevel : 1;

			UIHelper.SetFacilityIcon(IconFacility, facility.DataId);
			LabelName.text = L.Facility(facility.DataId);
			LabelLevel.text = totalLevel.ToString();
			LabelLevel.gameObject.SetActive(isOwned);
			Locked.SetActive(!isOwned);
			LevelUpMark.SetActive(upgradeInfoBefore != null && selectedFacilityDataId == facility.DataId && upgradeInfoBefore.TotalLevel < totalLevel);
		}

		public void OnClick()
		{
			if (facility == null || facility.Level <= 0)
			{
				return;
			}

			// A factory never upgraded has no record yet; every effect of it is at level 0.
			if (facility.UpgradeInfo == null)
			{
				facility.UpgradeInfo = new FacilityUpgradeInfo();
			}

			LaboratoryUpgradeUI ui = UIManager.Instance.Open<LaboratoryUpgradeUI>();
			if (ui != null)
			{
				ui.Init(facility);
			}
		}
	}
}
