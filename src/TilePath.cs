/*
 * Finds walking paths over the tile grid with A*. A world point is mapped to a tile, and the
 * search expands tiles through GetNeighbours, which drops diagonal steps past a blocked edge tile.
 * Steps are ranked with the 10/14 costs of GetDistance, and RetracePath turns the parent chain
 * into a linked list of WayPoint positions. The search writes gCost, hCost and parent onto the
 * shared tile objects, so each search overwrites what the previous one left.
 */
using System.Collections.Generic;
using UnityEngine;

public class TilePath
{

    public Tile[,] Tiles;
    public TileMgr TileMgr;

    public TilePath(TileMgr tileMgr)
    {
        TileMgr = tileMgr;
        Tiles = tileMgr.Tiles;
    }

    /// <summary>
    /// Gathers the up to eight in-bounds tiles around node and filters them against the exclusion
    /// list. Returns null when there is no tile manager.
    /// </summary>
    public List<Node> GetNeighbours(Node node)
    {
        if (TileMgr == null) return null;

        List<Node> neighbours = new List<Node>();
        List<Node> except = new List<Node>();

        // A blocked tile directly above or below (gridY ±1) puts the two diagonal tiles in that
        // row on the exclusion list, so a path cannot cut its corner.
        for (int x = -1; x <= 1; x++)
        {
            if (x == 0) continue;
            int checkX = node.gridX;
            int checkY = node.gridY + x;
            if (TileMgr.Check(checkX, checkY))
            {
                if (Tiles[checkX, checkY].blocked)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        if (y == 0) continue;
                        if (TileMgr.Check(checkX + y, checkY))
                        {
                            if (!except.Contains(Tiles[checkX + y, checkY]))
                                except.Add(Tiles[checkX + y, checkY]);
                        }
                    }
                }
            }
        }

        // The same rule applies to the tiles left and right (gridX ±1): their diagonal neighbours
        // in that column are excluded.
        for (int y = -1; y <= 1; y++)
        {
            if (y == 0) continue;
            int checkX = node.gridX + y;
            int checkY = node.gridY;
            if (TileMgr.Check(checkX, checkY))
            {
                if (Tiles[checkX, checkY].blocked)
                {
                    for (int x = -1; x <= 1; x++)
                    {
                        if (x == 0) continue;
                        if (TileMgr.Check(checkX, checkY + x))
                        {
                            if (!except.Contains(Tiles[checkX, checkY + x]))
                                except.Add(Tiles[checkX, checkY + x]);
                        }
                    }
                }
            }
        }

        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0) continue;
                int checkX = node.gridX + x;
                int checkY = node.gridY + y;
                if (TileMgr.Check(checkX, checkY))
                {
                    neighbours.Add(Tiles[checkX, checkY]);
                }
            }
        }

        for (int x = 0; x < neighbours.Count; x++)
        {
            if (except.Contains(neighbours[x]))
            {
                neighbours.RemoveAt(x);
            }
        }
        return neighbours;
    }

    public Node NodeFromWorldPoint(Vector3 worldPosition)
    {
        if (TileMgr == null) return null;

        // The grid is taken to start at the world origin and span gridWorldSize, with world z as
        // the grid's y axis. For example, x 9 on a 20-unit, 10-tile width gives 0.45 and index
        // round(9 × 0.45) = 4.
        float percentX = worldPosition.x / TileMgr.gridWorldSize.x;
        float percentY = worldPosition.z / TileMgr.gridWorldSize.y;
        // Points outside the grid clamp to the edge tiles.
        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        int x = Mathf.RoundToInt((TileMgr.gridSizeX - 1) * percentX);
        int y = Mathf.RoundToInt((TileMgr.gridSizeY - 1) * percentY);
        return Tiles[x, y];
    }

    public WayPoint FindPath(Vector3 startPos, Vector3 targetPos)
    {
        if (TileMgr == null) return null;

        bool success = false;
        Node startNode = NodeFromWorldPoint(startPos);
        Node targetNode = NodeFromWorldPoint(targetPos);

        // If the start or target tile is blocked, the method returns null without searching.
        if (!startNode.blocked && !targetNode.blocked)
        {

            Heap<Node> openSet = new Heap<Node>(TileMgr.MaxSize);
            HashSet<Node> closedSet = new HashSet<Node>();
            openSet.Add(startNode);

            while (openSet.Count > 0)
            {
                Node node = openSet.RemoveFirst();
                closedSet.Add(node);

                if (node == targetNode)
                {
                    success = true;
                    break;
                }

                foreach (Node neighbour in GetNeighbours(node))
                {
                    if (neighbour.blocked || closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    int newCostToWall = node.gCost + GetDistance(node, neighbour);
                    // A neighbour gets a new cost and parent when it is first reached or when this
                    // route is cheaper.
                    if (newCostToWall < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newCostToWall;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
                        neighbour.parent = node;

                        if (!openSet.Contains(neighbour))
                            openSet.Add(neighbour);
                        else
                            ReorderOpenSet(openSet);
                    }
                }
            }
        }
        // When start and target are the same tile, the retrace yields no steps, so the result is
        // null, the same as when no path exists.
        if (success)
        {
            return RetracePath(startNode, targetNode);
        }
        else
        {
            return null;
        }
    }

    private void ReorderOpenSet(Heap<Node> openSet)
    {
        List<Node> items = new List<Node>();
        while (openSet.Count > 0)
            items.Add(openSet.RemoveFirst());
        foreach (Node item in items)
            openSet.Add(item);
    }

    /// <summary>
    /// Walks parent links back from endNode, leaving out the start position. The list is built so
    /// its head is the first step and its tail, whose next is null, is the target.
    /// </summary>
    WayPoint RetracePath(Node startNode, Node endNode)
    {
        List<Vector3> waypoints = new List<Vector3>();
        Node currentNode = endNode;

        while (currentNode != startNode)
        {
            waypoints.Add(currentNode.position);
            currentNode = currentNode.parent;
        }
        waypoints.Reverse();

        WayPoint waypoint = null;

        // The list is built from the last position backwards, so each new WayPoint can point at
        // the one already made.
        for (int i = waypoints.Count-1; i >= 0; i--)
        {
            waypoint = new WayPoint(waypoints[i], waypoint);
        }
        return waypoint;
    }

    /// <summary>
    /// Octile step cost: 14 per diagonal step and 10 per straight step. For a 3 by 1 tile offset
    /// this gives 14 × 1 + 10 × 2 = 34.
    /// </summary>
    int GetDistance(Node nodeA, Node nodeB)
    {
        int dstX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
        int dstY = Mathf.Abs(nodeA.gridY - nodeB.gridY);

        if (dstX > dstY)
            return 14 * dstY + 10 * (dstX - dstY);
        else
            return 14 * dstX + 10 * (dstY - dstX);
    }
}
