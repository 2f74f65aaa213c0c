using UnityEngine;

namespace Melvator.UnityUtils
{
	/// <summary>
	/// 겹쳐 있는 농장 오브젝트를 터치했을 때 어느 쪽을 고를지 정하는 우선순위. 값이 클수록 먼저 고른다.
	/// </summary>
	public class WorldHitPriority : MonoBehaviour
	{
		public int value;
	}
}
