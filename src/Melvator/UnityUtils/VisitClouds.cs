using System.Collections;
using UnityEngine;

using Melvator.UI;
using Melvator.Util;

namespace Melvator.UnityUtils
{
	/// <summary>
	/// 농장을 옮길 때 화면을 덮는 구름. Close 로 화면을 덮고, 다음 농장이 준비되면 Open 으로 걷히면서 사라진다.
	/// 덮여 있는 동안 팁과 로딩 진행률을 보여준다. 하나만 있고, 사라지면 Instance 가 null 이 된다.
	/// </summary>
	public class VisitClouds : MonoBehaviour
	{
		const float AnimationTime = 1f;

		public static VisitClouds Instance { get; private set; }

		/// <summary>
		/// 방문한 농장에 해피세컨즈가 있으면 구름이 걷힐 때 알린다.
		/// </summary>
		public static bool HasHappySeconds = false;

		public GameObject Clouds;
		public GameObject Tip;
		public GameObject HappySeconds;
		public UILabel LabelLoadingPercent;

		/// <summary>
		/// 없으면 만든다. isClosed 면 처음부터 화면을 덮은 상태다.
		/// </summary>
		public static void Create(bool isClosed = false)
		{
			if (Instance == null)
			{
				GameObject prefab = StaticObjects.Instance.CloudsPreload;
				if (prefab == null)
				{
					prefab = AssetLoader.Instance.Load<GameObject>("UI/Prefab/UI/VisitClouds.prefab");
				}
				GameObject go = NGUITools.AddChild(UIManager.Instance.gameObject, prefab);
				go.SetActive(true);
				Instance = go.AddMissingComponent<VisitClouds>();
			}
			Instance.StopAllCoroutines();
			Instance.Clouds.SetActive(isClosed);
			Instance.HappySeconds.SetActive(false);
		}

		/// <summary>
		/// 화면을 덮는다.
		/// </summary>
		public static void Close(bool animation = true)
		{
			if (Instance == null)
			{
				return;
			}
			Instance.Clouds.SetActive(true);
		}

		/// <summary>
		/// 구름을 걷고 없앤다.
		/// </summary>
		public static void Open(bool isFirstLoad, bool animation)
		{
			if (Instance == null)
			{
				return;
			}
			Instance.Tip.SetActive(false);
			Instance.LabelLoadingPercent.gameObject.SetActive(false);
			Instance.HappySeconds.SetActive(HasHappySeconds && !isFirstLoad);
			HasHappySeconds = false;
			Instance.StartCoroutine(Instance.OpenAsync(animation ? AnimationTime : 0f));
		}

		IEnumerator OpenAsync(float delay)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			Clouds.SetActive(false);
			Instance = null;
			Destroy(gameObject);
		}

		public static void ShowTip()
		{
			if (Instance != null)
			{
				Instance.Tip.SetActive(true);
			}
		}

		public static void HideTip()
		{
			if (Instance != null)
			{
				Instance.Tip.SetActive(false);
			}
		}

		public static void SetActiveLoadingPercent(bool isActive)
		{
			if (Instance != null)
			{
				Instance.LabelLoadingPercent.gameObject.SetActive(isActive);
			}
		}

		public static void ProgressLoadingPercent(int percent)
		{
			if (Instance != null)
			{
				Instance.LabelLoadingPercent.text = string.Format("{0}%", percent);
			}
		}
	}
}
