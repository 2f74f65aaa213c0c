/*
 * A grid cell used by the A* search. It holds whether it is blocked, its world position, its grid
 * coordinates, the two search costs and the parent link the path is retraced through, plus the
 * index the heap keeps for it.
 */
using UnityEngine;

public class Node : IHeapItem<Node>, System.IComparable<Node>
{

    public bool blocked;
    public Vector3 position;
    public Node parent;
    public int gridX;
    public int gridY;

    public int gCost;
    public int hCost;

    int heapIndex;

    public Node(bool _blocked, Vector3 _pos, int _gridX, int _gridY)
    {
        blocked = _blocked;
        position = _pos;
        gridX = _gridX;
        gridY = _gridY;
    }

    public int fCost
    {
        get
        {
            return gCost + hCost;
        }
    }

    public int HeapIndex
    {
        get
        {
            return heapIndex;
        }
        set
        {
            heapIndex = value;
        }
    }

    /// <summary>
    /// The result is negated, so a lower fCost, and then a lower hCost, compares as the greater
    /// node.
    /// </summary>
    public int CompareTo(Node nodeToCompare)
    {
        int compare = fCost.CompareTo(nodeToCompare.fCost);
        if (compare == 0)
        {
            compare = hCost.CompareTo(nodeToCompare.hCost);
        }
        return -compare;
    }
}
