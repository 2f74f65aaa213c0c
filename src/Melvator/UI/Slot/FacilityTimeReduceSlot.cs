namespace Melvator.UI.Slot {
	using UnityEngine;
	using Melvator.Farm;
	using Melvator.UI.Large;

	/// <summary>
	/// 장식의 시간 단축을 걸 공장 한 칸: 공장 아이콘과 이름, 지금 걸려 있는지(Check), 다른 장식이 이미 걸었는지.
	/// 단축을 건 공장이 생산 중이면 고를 수 없다.
	/// </summary>
	public class FacilityTimeReduceSlot : MonoBehaviour {
		public UISprite IconFacility;
		public UILabel LabelName;
		public GameObject Check;
		public GameObject OtherApplied;
		public UIButton Button;

		private FacilityTimeReduceSelectUI selectUI;
		private int index;
		private string objectId;
		private string dataId;

		public void SetInfo(FacilityTimeReduceSelectUI selectUI, int index, string decoObjectId, string decoDataId,
			Facility facility, bool isAppliedFactoryProducing, bool isAppliedFacility) {
			this.selectUI = selectUI;
			this.index = index;
			this.objectId = facility.ObjectId;
			this.dataId = facility.DataId;

			UIHelper.SetFacilityIcon(this.IconFacility, facility.DataId);
			this.LabelName.text = L.Facility(facility.DataId);
			this.Check.SetActive(isAppliedFacility);

			string appliedDeco = facility.Model.TimeReduceDecoObjectId;
			this.OtherApplied.SetActive(!string.IsNullOrEmpty(appliedDeco) && appliedDeco != decoObjectId);

			if(this.Button != null) {
				this.Button.isEnabled = !isAppliedFactoryProducing;
			}
		}

		public void OnClick() {
			if(this.selectUI != null) {
				this.selectUI.OnClickSlot(this.index, this.objectId, this.dataId);
			}
		}
	}
}
