// Stand-in for NGUI's NGUITools: adding and removing UI objects in the hierarchy.
using UnityEngine;

public static class NGUITools
{
    /// Makes a copy of the prefab under parent, at the parent's origin and in its layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// Makes a copy of the object that carries the prefab component.
    public static GameObject AddChild(GameObject parent, Component prefab)
    {
        return AddChild(parent, prefab.gameObject);
    }

    /// Makes a new object under parent, named after the component it carries.
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go.AddComponent<T>();
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        return comp != null ? comp : go.AddComponent<T>();
    }

    /// Takes the object out of its parent at once and destroys it at the end of the frame.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyChildren(Transform t)
    {
        while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
    }
}
