namespace Melvator.UI.small {
	using UnityEngine;
	using Melvator;
	using Melvator.UI;
	using Melvator.Data;
	using Melvator.Farm;
	using Melvator.UI.Slot;

	/// <summary>
	/// Landmark level max UI.
	/// </summary>
	public class LandmarkLevelMaxUI : UIBase {
		public LandmarkSlot Slot;

		/// <summary>
		/// 초기화
		/// </summary>
		public void Init(string objId) {
			LandmarkData data;

			if (!User.Instance.TryGetLandmarkData(objId, out data)) {
				return;
			}

			Slot.SetSlot(data, 2.5f);
		}

		/// <summary>
		/// 닫기 버튼 클릭
		/// </summary>
		public void Close() {
			UIManager.Instance.Close(this);
		} // End of Close.
	} // End of class LandmarkLevelMaxUI.
} // End of namespace Melvator.UI.small.
