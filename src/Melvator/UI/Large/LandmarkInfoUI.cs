namespace Melvator.UI.Large {
	using Melvator;
	using Melvator.UI;
	using Melvator.Data;
	using Melvator.Farm;
	using Melvator.Model;
	using Melvator.UI.small;
	using Melvator.UI.Slot;
	using Melvator.UI.Screen;
	using UnityEngine;
	using BuyResourceUI = Melvator.UI.small.BuyResourceUI;

	/// <summary>
	/// Landmark info UI.
	/// </summary>
	public class LandmarkInfoUI : UIBase {
		public LandmarkInfoBuyContainerSlot BuyContainer;
		public LandmarkInfoExpContainerSlot ExpContainer;

		private BuyResourceUI.CallbackDelegate onOkCallback;
		private BuyResourceUI.CallbackDelegate onCancelCallback;

		private string objectId;

		/// <summary>
		/// 초기화
		/// </summary>
		public void InitExp(string objId) {
			this.ExpContainer.gameObject.SetActive(true);
			this.BuyContainer.gameObject.SetActive(false);
			this.objectId = objId;
			this.ExpContainer.MainUI = this;
			this.ExpContainer.Init(objId);
		}

		/// <summary>
		/// 초기화
		/// </summary>
		public void InitBuy(string dataId,
			BuyResourceUI.CallbackDelegate okCallback,
			BuyResourceUI.CallbackDelegate cancelCallback) {
			this.objectId = dataId;
			this.onOkCallback = okCallback;
			this.onCancelCallback = cancelCallback;

			this.ExpContainer.gameObject.SetActive(false);
			this.BuyContainer.gameObject.SetActive(true);
			this.BuyContainer.MainUI = this;
			this.BuyContainer.Init(dataId);
		}

		/// <summary>
		/// 설명보기 버튼 클릭
		/// </summary>
		public void OnClickGuide() {
			LandmarkGuideUI ui = UIManager.Instance.Open<LandmarkGuideUI>();
			if(ui != null) {
				ui.Init();
			}
		}

		/// <summary>
		/// 구매 버튼 클릭.
		/// </summary>
		public void OnBuy() {
			UIManager.Instance.Close(this);
			if(onOkCallback != null) {
				onOkCallback(objectId);
			}
		}

		/// <summary>
		/// 뒤로가기 버튼.
		/// </summary>
		public override void OnBackBtn() {
			this.OnClose();
		}

		/// <summary>
		/// 닫기 버튼 클릭.
		/// </summary>
		public void OnClose() {
			UIManager.Instance.Close(this);
			if(onCancelCallback != null) {
				onCancelCallback(objectId);
			}
		}

		/// <summary>
		/// 경험치 업 버튼 클릭.
		/// </summary>
		public void OnExpUp() {
			var ui = UIManager.Instance.Open<LandmarkExpUpUI>();
			if(ui != null) {
				ui.Init(objectId, this);
			}
		}
	} // End of class LandmarkInfoUI.
} // End of namespace Melvator.UI.Large.
