namespace Melvator.UI {
	using UnityEngine;

	/// <summary>
	/// 	ScrollList 의 한 줄. ScrollList 가 Index 를 정한 뒤 ChangeIndexDelegate 로 내용을 채운다.
	/// </summary>
	public class ScrollListItem : MonoBehaviour {
		public int Index { get; set; }
	}
}
