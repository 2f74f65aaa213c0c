namespace Melvator.UI {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// 	TemplatePrefab 으로 줄(ScrollListItem)을 만들어 scrollView 아래에 "item index:{n}" 이름으로 늘어놓는 목록.
	/// 	줄 내용은 Init 에 넘긴 ChangeIndexDelegate 가 채운다.
	/// </summary>
	public class ScrollList : MonoBehaviour {
		public delegate void ChangeIndexDelegate(ScrollListItem item, int index);

		public UIScrollView scrollView;
		public GameObject TemplatePrefab;
		// 줄 사이 간격 (Init 에서 0 이 아닌 값을 주면 바뀐다)
		public Vector3 ItemGap = new Vector3(0f, -100f, 0f);
		// 줄을 다시 놓은 뒤 자식들의 범위로 스크롤 위치를 맞출지
		public bool ConsiderChildrenBounds = true;

		private ChangeIndexDelegate changeIndex;
		private readonly List<ScrollListItem> items = new List<ScrollListItem>();

		public void Init(int count, ChangeIndexDelegate changeIndex, Vector3 itemGap = default(Vector3)) {
			this.changeIndex = changeIndex;
			if(itemGap != Vector3.zero) {
				ItemGap = itemGap;
			}
			UpdateData(count);
		}

		public void UpdateData(int count, bool reposition = true) {
			Transform parent = null != scrollView ? scrollView.transform : transform;
			for(int i = items.Count; i < count; ++i) {
				GameObject obj = NGUITools.AddChild(parent.gameObject, TemplatePrefab);
				ScrollListItem item = obj.GetComponent<ScrollListItem>();
				if(null == item) {
					item = obj.AddComponent<ScrollListItem>();
				}
				items.Add(item);
			}

			for(int i = 0; i < items.Count; ++i) {
				ScrollListItem item = items[i];
				bool visible = i < count;
				item.gameObject.SetActive(visible);
				if(!visible) {
					continue;
				}
				item.Index = i;
				item.name = string.Format("item index:{0}", i);
				if(reposition) {
					item.transform.localPosition = ItemGap * i;
				}
				if(null != changeIndex) {
					changeIndex(item, i);
				}
			}

			if(reposition && ConsiderChildrenBounds && null != scrollView) {
				scrollView.ResetPosition();
			}
		}

		/// <summary>
		/// 	index 번째 줄이 맨 앞에 보이도록 스크롤한다.
		/// </summary>
		public void MoveToIndex(int index) {
			if(null == scrollView || index < 0 || index >= items.Count) {
				return;
			}
			scrollView.ResetPosition();
			scrollView.MoveRelative(-items[index].transform.localPosition);
		}
	}
}
