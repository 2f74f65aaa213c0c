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
	}
}
