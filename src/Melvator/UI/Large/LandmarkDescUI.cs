/*
 * Shows a landmark as seen from the shop: Init draws the lowest-level LandmarkData with the given
 * id in the slot, with its localized description, and closes when no data has that id.
 */
namespace Melvator.UI.Large {
	using System.Linq;
	using UnityEngine;
	using Melvator.Data;
	using Melvator.UI.Slot;

	/// <summary>
	/// 상점에서 본 랜드마크 설명: 가장 낮은 레벨의 효과와 설명문.
	/// </summary>
	public class LandmarkDescUI : UIBase {
		public LandmarkSlot Slot;
		public UILabel LabelDesc;

		public void Init(string dataId) {
			LandmarkData data = ConstData.Instance.Landmark.FindAll(t => t.DataId == dataId).OrderBy(t => t.Level).FirstOrDefault();
			if (data == null) {
				OnClose();
				return;
			}

			Slot.SetSlot(data, 2.5f);
			LabelDesc.text = L.Get(string.Format("Facility.{0}.Desc", dataId));
		}

		public void OnClose() {
			UIManager.Instance.Close(this, string.Empty);
		}
	}
}
