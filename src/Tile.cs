/*
 * One cell of the farm grid. Besides the A* node data it holds the building standing on it and,
 * separately, the floor deco laid under it, so a floor and a building can share a cell.
 */
using Melvator.Farm;
using Melvator.Types;
using UnityEngine;

public class Tile : Node
{
    public Facility Facility;
    public Facility Floor;

    public Tile(bool _blocked, Vector3 _pos, int _gridX, int _gridY)
        : base(_blocked, _pos, _gridX, _gridY)
    {
    }

    /// <summary>
    /// The floor deco when isFloorDeco, else the building.
    /// </summary>
    public Facility GetBuilding(bool isFloorDeco)
    {
        return isFloorDeco ? Floor : Facility;
    }

    /// <summary>
    /// True when facility stands on this cell, as building or as floor.
    /// </summary>
    public bool IsInExist(Facility facility)
    {
        return facility != null && (Facility == facility || Floor == facility);
    }

    public void Set(Facility facility)
    {
        if (facility.Data.DecoType == DecoType.Floor)
            Floor = facility;
        else
            Facility = facility;
    }

    public void Remove(Facility facility)
    {
        if (Floor == facility)
            Floor = null;
        if (Facility == facility)
            Facility = null;
    }
}
