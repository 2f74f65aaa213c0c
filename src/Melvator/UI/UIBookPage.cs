using UnityEngine;

namespace Melvator.UI
{
	/// <summary>
	/// UIBook 의 한 쪽. UIBook 이 복제해서 몇 번째 쪽인지, 왼쪽인지, 첫 쪽이나 마지막 쪽인지를 적어 둔다.
	/// </summary>
	public class UIBookPage : MonoBehaviour
	{
		public int Index;
		public bool IsLeft;
		public bool IsLast;

		/// <summary>
		/// 끌어서 넘긴 것처럼 쪽을 넘긴다: 왼쪽 쪽은 앞 펼침으로, 오른쪽 쪽은 다음 펼침으로. 책이 잠겨 있으면 넘기지 않는다.
		/// </summary>
		public void AutoDrag()
		{
			UIBook book = GetComponentInParent<UIBook>();
			if (book == null || book.PageLock)
				return;

			if (IsLeft)
				book.PrevPage();
			else
				book.NextPage();
		}
	}
}
