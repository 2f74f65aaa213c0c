// Stand-in for NGUI's UIGrid: lays its active children out in cells of a fixed size, in rows or columns.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// Cells in a line before the next one starts; 0 for one line.
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// Which point of the laid-out block sits on the grid's own position.
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;

    /// The active children, in their order under the grid.
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) list.Add(child);
        return list;
    }

    /// Puts the object under the grid and lays the grid out again.
    public void AddChild(Transform child)
    {
        child.parent = transform;
        Reposition();
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        int lines = 1, perLine = 1;
        for (int i = 0; i < list.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            perLine = Mathf.Max(perLine, along + 1);
            lines = Mathf.Max(lines, across + 1);
            float x = arrangement == Arrangement.Horizontal ? along : across;
            float y = arrangement == Arrangement.Horizontal ? across : along;
            list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, list[i].localPosition.z);
        }
        if (pivot == UIWidget.Pivot.TopLeft || list.Count == 0) return;

        int columns = arrangement == Arrangement.Horizontal ? perLine : lines;
        int rows = arrangement == Arrangement.Horizontal ? lines : perLine;
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        Vector3 shift = new Vector3((columns - 1) * cellWidth * po.x, -(rows - 1) * cellHeight * (1f - po.y), 0f);
        foreach (Transform t in list) t.localPosition -= shift;
    }
}
