using UnityEngine;

namespace Melvator.UI.Large
{
	/// <summary>
	/// 창고 확장 결과 팝업: 확장 전과 후의 최대 용량을 보여준다.
	/// </summary>
	public class WarehouseExtendResultUI : UIBase
	{
		public UILabel LabelOldCapacity;
		public UILabel LabelNewCapacity;

		public void Init(string warehouseId, int oldCapacity, int newCapacity)
		{
			LabelOldCapacity.text = string.Format("{0}", oldCapacity);
			LabelNewCapacity.text = string.Format("{0}", newCapacity);
		}

		public override void OnBackBtn()
		{
			OnClose();
		}

		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
	}
}
