/*
 * Shows a short text message under the UI root and destroys it after Duration seconds. The message
 * sits over the target when one is given and keeps the prefab's position when not. A farm object's
 * world position is turned into a UI point first.
 */
using System.Collections;

using Melvator.Types;
using Melvator.Util;

using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 잠깐 떠올랐다 사라지는 알림 글. 대상이 있으면 그 위에, 없으면 화면 가운데에 뜬다.
    /// </summary>
    public class FloatingMessage : MonoBehaviour
    {
        private const string PrefabPath = "UI/Prefab/UI/FloatingMessage.prefab";

        public UILabel Label;

        /// <summary>
        /// 보이는 시간(초).
        /// </summary>
        public float Duration = 2f;

        public static FloatingMessage Create(ResultType result, GameObject target = null)
        {
            // Looks up the localized text under "ResultType." plus the enum name; NotEnoughItem,
            // for example, gives the key "ResultType.NotEnoughItem".
            return Create(L.Get(string.Format("ResultType.{0}", result), true), target);
        }

        public static FloatingMessage Create(string message, GameObject target = null)
        {
            UIRoot root = StaticObjects.UIRoot;
            GameObject prefab = AssetLoader.Instance.Load<GameObject>(PrefabPath);
            if (null == root || null == prefab)
            {
                // Callers get null here and no message appears.
                return null;
            }

            // Relies on the prefab carrying a FloatingMessage with its Label set.
            FloatingMessage floatingMessage = NGUITools.AddChild(root.gameObject, prefab).GetComponent<FloatingMessage>();
            floatingMessage.Label.text = message;
            if (null != target)
            {
                // 농장 오브젝트면 UI 좌표로 옮긴다.
                bool isUI = null != target.GetComponentInParent<UIRoot>();
                floatingMessage.transform.position = isUI ? target.transform.position : UnityUtils.MainCamera.Instance.WorldToUIPoint(target.transform.position);
            }
            // StartCoroutine runs Disappear up to its first yield at once, so Duration is read
            // here; changing it after Create has no effect.
            floatingMessage.StartCoroutine(floatingMessage.Disappear());
            return floatingMessage;
        }

        private IEnumerator Disappear()
        {
            yield return new WaitForSeconds(Duration);
            Destroy(gameObject);
        }
    }
}
