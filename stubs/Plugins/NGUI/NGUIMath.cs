// Stand-in for NGUI's NGUIMath: the widget geometry that layouts use.
using UnityEngine;

public static class NGUIMath
{
    /// Where a pivot sits in its rectangle: (0,0) bottom left, (1,1) top right.
    public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        int p = (int)pivot;
        return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
    }

    /// The box around the active widgets under trans (itself included), in trans's own space.
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        bool any = false;
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            Vector2 po = w.pivotOffset;
            float x0 = -po.x * w.width, y0 = -po.y * w.height;
            foreach (Vector3 corner in new[] { new Vector3(x0, y0, 0f), new Vector3(x0 + w.width, y0 + w.height, 0f) })
            {
                Vector3 p = trans.InverseTransformPoint(w.transform.TransformPoint(corner));
                if (any) bounds.Encapsulate(p);
                else bounds = new Bounds(p, Vector3.zero);
                any = true;
            }
        }
        return bounds;
    }
}
