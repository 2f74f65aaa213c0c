namespace Melvator.UI.Large {
	using UnityEngine;

	/// <summary>
	/// 랜드마크 설명서. 열 때마다 처음부터 읽도록 스크롤을 맨 위로 돌린다.
	/// </summary>
	public class LandmarkGuideUI : UIBase {
		public UIScrollView ScrollView;

		public void Init() {
			ScrollView.ResetPosition();
		}

		public void OnClose() {
			UIManager.Instance.Close(this, string.Empty);
		}
	}
}
