/*
 * Every creation path goes through Spawn. Spawn clones the prefab at the position with no
 * rotation, makes sure the clone carries an Effect, and adds it to the shared list. OnDestroy
 * takes the effect back out of that list. Create loads the prefab at once, while CreateAsync hands
 * the effect to a callback after loading.
 */
using System;
using UnityEngine;

using Melvator.Util;

namespace Melvator.Effect
{
    /// <summary>
    /// 농장 위에 놓이는 이펙트("Effect/{name}"). 만든 이펙트는 StaticObjects.EffectList 에 모아 농장을 다시 그릴 때 한꺼번에 지운다.
    /// </summary>
    public class Effect : MonoBehaviour
    {
        /// <summary>
        /// 이펙트가 재생되는 시간(초). 프리팹에 적혀 있다.
        /// </summary>
        public float duration;

        public static Effect Create(string name, Vector3 position)
        {
            // If the load gives null, Spawn makes no object and null is returned.
            return Spawn(AssetLoader.Instance.Load<GameObject>(string.Format("Effect/{0}", name)), position);
        }

        /// <summary>
        /// 빌드에 미리 들어 있는 이펙트(Resources). 없으면 null.
        /// </summary>
        public static Effect CreateWithPreload(string path, Vector3 position)
        {
            return Spawn(Resources.Load<GameObject>(path), position);
        }

        public static void CreateAsync(string name, Vector3 position, Action<Effect> callback)
        {
            AssetLoader.Instance.LoadAsync<GameObject>(string.Format("Effect/{0}", name), (GameObject prefab) =>
            {
                Effect effect = Spawn(prefab, position);
                // When the prefab fails to load, the callback is never called, so a caller waiting
                // on it gets no signal of failure.
                if (effect != null && callback != null)
                {
                    callback(effect);
                }
            });
        }

        public static void Clear()
        {
            // Entries may be Unity objects that were already destroyed; these compare equal to
            // null and are skipped.
            foreach (Effect effect in StaticObjects.Instance.EffectList)
            {
                if (effect != null)
                {
                    Destroy(effect.gameObject);
                }
            }
            // Destroy takes effect later in the frame, so the list is emptied here, and the later
            // OnDestroy removals find nothing.
            StaticObjects.Instance.EffectList.Clear();
        }

        private static Effect Spawn(GameObject prefab, Vector3 position)
        {
            if (prefab == null)
            {
                return null;
            }

            GameObject go = Instantiate(prefab, position, Quaternion.identity) as GameObject;
            Effect effect = go.GetComponent<Effect>();
            // A prefab without an Effect gets one added, with duration left at 0.
            if (effect == null)
            {
                effect = go.AddComponent<Effect>();
            }
            StaticObjects.Instance.EffectList.Add(effect);
            return effect;
        }

        private void OnDestroy()
        {
            // StaticObjects may already be gone when this runs, so the list is touched only if it
            // still exists.
            if (StaticObjects.Instance != null)
            {
                StaticObjects.Instance.EffectList.Remove(this);
            }
        }
    }
}
