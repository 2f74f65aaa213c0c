namespace Melvator.UI.Slot {
	using UnityEngine;
	using Melvator.Data;

	/// <summary>
	/// 랜드마크 한 레벨의 아이콘, 이름, 레벨, 시간 단축률, DP.
	/// 시간 단축률과 DP 는 시설 자체 값(IntParams[0], GreenPoint)에 그 레벨의 값을 더한 것이다.
	/// </summary>
	public class LandmarkSlot : MonoBehaviour {
		public UISprite IconDeco;
		public UILabel LabelName;
		public UILabel LabelLevel;
		public UILabel LabelReduce;
		public UILabel LabelDP1;

		public void SetSlot(LandmarkData data, float iconScale) {
			FacilityData facility;
			if (!ConstData.Instance.Facility.TryGetValue(data.DataId, out facility)) {
				return;
			}

			int reduce = (facility.IntParams != null && facility.IntParams.Count >= 1) ? facility.IntParams[0] : 0;

			UIHelper.SetDecoIcon(IconDeco, data.DataId, data.PrefabIdx, iconScale);
			LabelName.text = L.Facility(data.DataId);
			LabelLevel.text = data.Level.ToString();
			LabelReduce.text = string.Format("{0}%", data.Reduce + reduce);
			LabelDP1.text = string.Format("+{0}", data.GreenPoint + facility.GreenPoint);
		}
	}
}
