/*
 * The farm grid: which facility and floor deco cover each cell, and which cells units can walk on.
 * A facility covers ColSize by RowSize cells from its Col, Row corner.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using UnityEngine;

public class TileMgr
{
    public Tile[,] Tiles;
    public int gridSizeX;
    public int gridSizeY;
    public Vector2 gridWorldSize;

    public TileMgr(int sizeX, int sizeY)
    {
        gridSizeX = sizeX;
        gridSizeY = sizeY;
        Tiles = new Tile[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                Tiles[x, y] = new Tile(false, Coordinate.CalcStructPosition(x, y, 1, 1), x, y);
            }
        }
        Vector3 last = Tiles[sizeX - 1, sizeY - 1].position;
        gridWorldSize = new Vector2(last.x, last.z);
    }

    public int MaxSize
    {
        get { return gridSizeX * gridSizeY; }
    }

    public Tile this[int col, int row]
    {
        get { return GetTileByIndex(col, row); }
    }

    public bool Check(int col, int row)
    {
        return col >= 0 && row >= 0 && col < gridSizeX && row < gridSizeY;
    }

    public bool IsValidTile(int col, int row)
    {
        return Check(col, row);
    }

    public Tile GetTileByIndex(int col, int row)
    {
        return Check(col, row) ? Tiles[col, row] : null;
    }

    public Facility GetBuilding(int col, int row)
    {
        Tile tile = GetTileByIndex(col, row);
        return tile == null ? null : tile.Facility;
    }

    public void SetFacilityTile(int col, int row, Facility facility)
    {
        ForEachCell(col, row, facility, tile => tile.Set(facility));
    }

    public void ClearFacilityTile(int col, int row, Facility facility)
    {
        ForEachCell(col, row, facility, tile => tile.Remove(facility));
    }

    /// <summary>
    /// Clears every cell held by the facility with this object id, wherever it lies.
    /// </summary>
    public void ClearFacilityTile(string objectId)
    {
        foreach (Tile tile in Tiles)
        {
            if (tile.Facility != null && tile.Facility.ObjectId == objectId)
                tile.Facility = null;
            if (tile.Floor != null && tile.Floor.ObjectId == objectId)
                tile.Floor = null;
        }
    }

    public void Clear()
    {
        foreach (Tile tile in Tiles)
        {
            tile.Facility = null;
            tile.Floor = null;
            tile.blocked = false;
        }
    }

    /// <summary>
    /// Before a farm is drawn: every cell is walkable again; facilities mark their own cells as
    /// they are set up.
    /// </summary>
    public void CheckWorld()
    {
        foreach (Tile tile in Tiles)
        {
            tile.blocked = false;
        }
    }

    public void MarkWorld(Facility facility, int col, int row, bool blocked)
    {
        Tile tile = GetTileByIndex(col, row);
        if (tile != null)
            tile.blocked = blocked;
    }

    public bool IsWalkable(int col, int row)
    {
        Tile tile = GetTileByIndex(col, row);
        return tile != null && !tile.blocked;
    }

    public bool IsWalkable(int col, int row, Component unit)
    {
        return IsWalkable(col, row);
    }

    /// <summary>
    /// Indexes, column by column, of the facility's cells that units may cross: all of a floor
    /// deco's, none of a building's. Units and livestock take no cells, so they get null.
    /// </summary>
    public HashSet<int> GetWalkablePos(GameObject go, FacilityData data)
    {
        if (data == null || data.Type == FacilityType.Melvator || data.Type == FacilityType.Livestock)
            return null;
        var walkable = new HashSet<int>();
        if (data.DecoType == DecoType.Floor)
        {
            for (int i = 0; i < data.ColSize * data.RowSize; i++)
                walkable.Add(i);
        }
        return walkable;
    }

    void ForEachCell(int col, int row, Facility facility, System.Action<Tile> action)
    {
        if (facility == null)
            return;
        for (int x = col; x < col + facility.ColSize; x++)
        {
            for (int y = row; y < row + facility.RowSize; y++)
            {
                Tile tile = GetTileByIndex(x, y);
                if (tile != null)
                    action(tile);
            }
        }
    }
}
