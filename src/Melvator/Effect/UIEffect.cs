/*
 * Every Create overload ends in the Vector3 one. That overload loads the prefab, adds it under the
 * UI manager at the start point and starts Play. Play tweens the object to the end point over
 * Duration and destroys it after that wait, even when no tween was started.
 */
using System.Collections;
using UnityEngine;

using Melvator.UI;
using Melvator.UnityUtils;

namespace Melvator.Effect
{
    /// <summary>
    /// UI 위에 보이는 이펙트("UI/Prefab/UIEffect/{name}.prefab"). 시작 위치에서 목표 위치로 날아간 뒤 사라진다.
    /// 농장 오브젝트를 넘기면 그 오브젝트가 화면에 보이는 위치에서 시작한다.
    /// </summary>
    public class UIEffect : MonoBehaviour
    {
        const float Duration = 1f;

        public static UIEffect Create(string name, GameObject from)
        {
            // Passing the same object as start and end makes the effect appear and vanish in
            // place, since Play skips the tween when the two points match.
            return Create(name, from, from);
        }

        public static UIEffect Create(string name, GameObject from, GameObject to)
        {
            // A null object here, or a missing prefab below, gives null and nothing is shown.
            if (from == null || to == null)
            {
                return null;
            }
            return Create(name, ToUIPoint(from), ToUIPoint(to));
        }

        public static UIEffect Create(string name, Vector3 from, Vector3 to)
        {
            var prefab = AssetLoader.Instance.Load<GameObject>(string.Format("UI/Prefab/UIEffect/{0}.prefab", name));
            if (prefab == null)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(UIManager.Instance.gameObject, prefab);
            go.transform.position = from;
            // AddMissingComponent keeps a UIEffect that the prefab already carries instead of
            // adding a second one.
            var effect = go.AddMissingComponent<UIEffect>();
            effect.StartCoroutine(effect.Play(to));
            return effect;
        }

        static Vector3 ToUIPoint(GameObject go)
        {
            // UI 오브젝트는 이미 UI 좌표에 있다.
            if (go.GetComponentInParent<UIRoot>() != null)
            {
                return go.transform.position;
            }
            return MainCamera.Instance.WorldToUIPoint(go.transform.position);
        }

        IEnumerator Play(Vector3 to)
        {
            if (transform.position != to)
            {
                // TweenPosition moves the object in local coordinates, so the world target is
                // first converted into the parent's space.
                TweenPosition.Begin(gameObject, Duration, transform.parent.InverseTransformPoint(to));
            }
            yield return new WaitForSeconds(Duration);
            Destroy(gameObject);
        }
    }
}
