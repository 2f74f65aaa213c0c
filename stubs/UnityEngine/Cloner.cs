// Part of the stand-in for the Unity engine: Instantiate, which copies an object with its children and components.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new System.ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var root = Build(go, map);
            root.name = go.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) Serialization.CopyInto(c, (Component)pair.Value, map);
            root.transform.localPosition = go.transform.localPosition;
            root.transform.localRotation = go.transform.localRotation;
            root.transform.localScale = go.transform.localScale;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            foreach (var o in map.Values) if (o is GameObject g) g.isAsset = false;
            Engine.Refresh(root);
            return map[original];
        }

        static GameObject Build(GameObject source, Dictionary<Object, Object> map)
        {
            // Each copy sleeps until all fields are in place.
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, isAsset = true };
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (!source.activeSelf) copy.SetActive(false);
            foreach (var c in source.components)
                if (!(c is Transform) && c) map[c] = Engine.AddComponentTo(copy, c.GetType(), false);
            foreach (var child in source.transform.children)
            {
                var childCopy = Build(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
                childCopy.transform.localScale = child.localScale;
            }
            return copy;
        }
    }
}
