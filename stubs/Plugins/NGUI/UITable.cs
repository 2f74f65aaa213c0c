// Stand-in for NGUI's UITable: lays its active children out by their own widgets' sizes, left to right and down.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    /// Children in a row before the next row starts; 0 for one row.
    public int columns;
    public Vector2 padding = Vector2.zero;

    public void Reposition()
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int column = 0;
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) list.Add(child);
        foreach (Transform t in list)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
            Vector3 scale = t.localScale;
            t.localPosition = new Vector3(x + padding.x - b.min.x * scale.x, y - padding.y - b.max.y * scale.y, t.localPosition.z);
            x += b.size.x * scale.x + padding.x * 2f;
            rowHeight = Mathf.Max(rowHeight, b.size.y * scale.y + padding.y * 2f);
            if (columns > 0 && ++column >= columns)
            {
                column = 0;
                x = 0f;
                y -= rowHeight;
                rowHeight = 0f;
            }
        }
    }
}
