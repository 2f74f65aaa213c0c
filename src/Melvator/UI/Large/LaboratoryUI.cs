/*
 * Builds the upgrade list of factory facilities: the owned factories, one per data id and ordered
 * by unlock level, then the factories unlocked by player level but not owned, shown as level 0
 * entries. The scroll list is sized from this combined list and fills each visible item through
 * InitSlot by index, so the list must be complete before Init runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Slot;
namespace Melvator.UI.Large
{
	public class LaboratoryUI : UIBase 
	{
		public ScrollList list;

		/// <summary>
		/// Owned factories come first, then unowned unlocked ones, and each index matches the
		/// scroll list item index.
		/// </summary>
		private List<FacilityModel> facilities;

		/// <summary>
		/// Both fields are set to null in Start and passed unchanged to every slot, and nothing in
		/// this class changes them.
		/// </summary>
		private FacilityUpgradeInfo upgradeInfoBefore;
		private string selectedFacilityDataId;

		private void Start()
		{
			upgradeInfoBefore = null;
			selectedFacilityDataId = null;
			
			var salesInformationData = ConstData.Instance.SalesInformation;
			// Both queries below keep an id only if it is in the facility table with Type Factory,
			// and they always exclude the fish farm id.
			var facilityData = ConstData.Instance.Facility;

			// 보유 중인 제품 소스 확인
			facilities = Farm.User.Instance.Facility
				.Where(x => facilityData.ContainsKey(x.Value.DataId) && facilityData[x.Value.DataId].Type == FacilityType.Factory && x.Value.DataId != Define.FishFarmId)
				.GroupBy(x => x.Value.DataId)
				.Select(x => x.First().Value)
				.OrderBy(x => salesInformationData.Where(y => y.Value.ObjectId == x.DataId).FirstOrDefault().Value.UnlockLevel)
				.ToList();

			// 레벨로 잠금해제된 제품 소스, 상점 미등록, 맵에 미배치 됨 항목 찾기.
			var temp = salesInformationData
				.Where(x => x.Value.UnlockLevel <= (int)Farm.User.Instance.Info.Level
					&& x.Value.ShopType == ShopType.Scroll
					&& x.Value.ObjectId != Define.FishFarmId
					&& facilityData.ContainsKey(x.Value.ObjectId) && facilityData[x.Value.ObjectId].Type == FacilityType.Factory
					&& !Farm.User.Instance.IsFacilityExist(x.Value.ObjectId))
				.OrderBy(x => x.Value.UnlockLevel)
				.Select(x => new FacilityModel { DataId = x.Value.ObjectId, Level = 0 })
				.ToList();
			
			// Unowned entries are appended after the owned ones, and Level 0 marks a facility the
			// player has not yet placed.
			facilities.AddRange(temp);

			// The template is hidden so that only the cloned list items show.
			list.TemplatePrefab.SetActive(false);
			// The item count is fixed here from facilities.Count, and each item is filled by
			// InitSlot with its index.
			list.Init(facilities.Count, InitSlot, new Vector3(0f, -52f, 0f));
		}

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        public void OpenGuideUI()
        {
            // The laboratory screen is closed first, and the guide's close button does not reopen
            // it.
            OnClose();
            UIManager.Instance.Open<LaboratoryGuideUI>();
        }

		private void InitSlot(ScrollListItem item, int index)
		{
			// This cast relies on the list template carrying a LaboratoryFacilitySlot component.
			var slot = item as LaboratoryFacilitySlot;
			var data = this.facilities[index];
			slot.Init(index, data, this.upgradeInfoBefore, this.selectedFacilityDataId);
		}

	}

}
