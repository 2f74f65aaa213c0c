namespace Melvator.UI {
	using System.Collections.Generic;
	using UnityEngine;

	public class ReusableUI : UIBase {
		protected Queue<ReuseData> reuseDataList;
		private TweenScale showTween;

		/// <summary>
		/// 	UI 새로 열기
		/// </summary>
		public void Reopen() {
			if(null == showTween) {
				showTween = this.GetComponent<TweenScale>();
			}

			if(null != showTween) {
				showTween.ResetToBeginning();
				showTween.PlayForward();
			}
		} // End of reOpen.

		/// <summary>
		/// 	ReuseData 추가
		/// </summary>
		protected void AddReuseData(ReuseData reuseData) {
			if(null == reuseDataList) {
				reuseDataList = new Queue<ReuseData>();
			}
			reuseDataList.Enqueue(reuseData);
		} // End of AddReuseData.
		
		/// <summary>
		/// 	ReuseData 가져오기
		/// </summary>
		protected ReuseData GetReuseData() {
			if(null == reuseDataList || 0 == reuseDataList.Count) {
				return null;
			}
			return reuseDataList.Dequeue();
		} // End of GetReuseData.

		/// <summary>
		/// ReuseData 초기화
		/// </summary>
		protected void ClearReuseData() {
			if(null != reuseDataList) {
				reuseDataList.Clear();
			}
		} // End of ClearReuseData.
	} // End of class ReusableUI.
} // End of namespace Melvator.UI.
