/*
 * Keeps a tile grid and a string-keyed dictionary of placed facilities in step, and in development
 * builds runs a coroutine that checks the two against each other. AddFacility, RemoveFacility and
 * MoveFacilities update the dictionary, where they touch it, together with the tile grid, and
 * Clear empties both. On removal, Melvator and Livestock facilities only have their model position
 * reset and are not cleared from tiles, and the checker skips both types. The checker runs only
 * while StaticObjects.Instance.TerrainSyncTest is set, and it only reports mismatches through
 * Debug.LogError without changing any state.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using UnityEngine;

public class FarmTerrain
{
  /// <summary>
  /// Tile grid, sized once in the constructor; the checker walks its full extent through
  /// Tiles.Tiles.GetLength(0) and GetLength(1).
  /// </summary>
  public TileMgr Tiles;
  /// <summary>
  /// Placed facilities under the key given to AddFacility. RemoveFacility looks them up by that
  /// same key, and the checker treats this dictionary as the list of what should occupy tiles.
  /// </summary>
  public Dictionary<string, Facility> Facilities;

  public FarmTerrain(int sizeX, int sizeY)
  {
    this.Tiles = new TileMgr(sizeX, sizeY);
    this.Facilities = new Dictionary<string, Facility>();
  }

  /// <summary>
  /// Starts the sync checker on the Farm singleton's coroutine runner, and only in development
  /// builds; other builds start nothing.
  /// </summary>
  public void Init()
  {
    if (!Version.IsDevelopmentBuild(Version.DeployTarget))
      return;
    Farm.Instance.StartCoroutine(this.TerrainSyncTest());
  }

  /// <summary>
  /// A null grid or a null or empty key leaves everything unchanged. The dictionary is written
  /// first, then the tiles at (col, row), then the facility's own Col and Row, so callers pass the
  /// placement position rather than relying on values already on the facility.
  /// </summary>
  public void AddFacility(string key, Facility facility, int col, int row)
  {
    if (this.Tiles == null || string.IsNullOrEmpty(key))
      return;
    this.Facilities[key] = facility;
    this.Tiles.SetFacilityTile(col, row, facility);
    facility.SetColRow(col, row);
  }

  /// <summary>
  /// An unknown key does nothing. A known key is removed from the dictionary even when its value is
  /// null, and in that case the tiles are left as they are.
  /// </summary>
  public void RemoveFacility(string key, int col, int row)
  {
    if (this.Tiles == null)
      return;
    Facility facility;
    if (!this.Facilities.TryGetValue(key, out facility))
      return;
    this.Facilities.Remove(key);
    if (facility == null)
      return;
    // Melvator and Livestock types are not cleared from tiles here; only their model is moved to
    // (-1, -1).
    if (facility.Data.Type == FacilityType.Melvator || facility.Data.Type == FacilityType.Livestock)
    {
      facility.Model.SetColRow(-1, -1, false);
    }
    else
    {
      // When (col, row) is off the grid, or that tile does not hold this facility, the key-based
      // ClearFacilityTile overload is used instead of the position-based one.
      if (!this.Tiles.IsValidTile(col, row) || !this.Tiles[col, row].IsInExist(facility))
        this.Tiles.ClearFacilityTile(key);
      else
        this.Tiles.ClearFacilityTile(col, row, facility);
      facility.Model.SetColRow(-1, -1, false);
    }
  }

  /// <summary>
  /// landInfos[i] describes facilities[i], so a null list or lists of different length leave the
  /// grid unchanged. Every old position (PrevCol, PrevRow) is cleared in one pass before any new
  /// one is written, so no clear of an old tile runs after another facility has been set onto it.
  /// New positions are read from each facility's Col and Row, which must already hold the
  /// destination when this is called.
  /// </summary>
  public void MoveFacilities(List<FacilityLandInfo> landInfos, List<Facility> facilities)
  {
    if (landInfos == null || facilities == null || landInfos.Count != facilities.Count)
      return;
    for (int index = 0; index < landInfos.Count; ++index)
      this.Tiles.ClearFacilityTile(landInfos[index].PrevCol, landInfos[index].PrevRow, facilities[index]);
    for (int index = 0; index < landInfos.Count; ++index)
      this.Tiles.SetFacilityTile(facilities[index].Col, facilities[index].Row, facilities[index]);
  }

  /// <summary>
  /// Empties the dictionary and the grid, but does not reset the facilities' positions or models.
  /// </summary>
  public void Clear()
  {
    this.Facilities.Clear();
    this.Tiles.Clear();
  }

  /// <summary>
  /// Endless coroutine. While StaticObjects.Instance.TerrainSyncTest is false it yields one frame
  /// per iteration. While it is true, each cycle runs three passes: dictionary-to-tiles,
  /// tiles-to-dictionary for the Facility slot, and the same for the Floor slot. The passes are
  /// separated by 1.5 s waits, with a 4 s wait after the last, and each pass logs under a tag
  /// naming it.
  /// </summary>
  public IEnumerator TerrainSyncTest()
  {
    if (!Version.IsDevelopmentBuild(Version.DeployTarget))
      yield break;
    // These four lists are reused by every pass and are cleared before each pass fills them.
    List<FarmTerrain.FacilityLogInfo> WrongSize = new List<FarmTerrain.FacilityLogInfo>();
    List<FarmTerrain.FacilityLogInfo> WrongPos = new List<FarmTerrain.FacilityLogInfo>();
    List<FarmTerrain.FacilityLogInfo> WrongAlloc = new List<FarmTerrain.FacilityLogInfo>();
    List<FarmTerrain.FacilityLogInfo> DoubleLandFacility = new List<FarmTerrain.FacilityLogInfo>();
    FarmTerrain.FacilityLogInfo facilityLogInfo;
    FarmTerrain.FacilityLogInfo wrongPos;
    FarmTerrain.FacilityLogInfo facilityLogInfo1;
    while (true)
    {
      if (StaticObjects.Instance.TerrainSyncTest)
      {
        DoubleLandFacility.Clear();
        WrongAlloc.Clear();
        WrongPos.Clear();
        WrongSize.Clear();
        foreach (KeyValuePair<string, Facility> current in this.Facilities)
        {
          // This pass skips facilities at (0, 0), as well as the Melvator and Livestock types.
          if (current.Value.Col != 0 || current.Value.Row != 0)
          {
            FacilityType type;
            if (current.Value.Data.Type != FacilityType.Melvator)
            {
              type = current.Value.Data.Type;
              if (type != FacilityType.Livestock)
              {
                // Selects which slot GetBuilding reads for this facility, so floor decorations are
                // checked against a separate slot from other buildings.
                bool isFloorDeco = current.Value.Data.DecoType == DecoType.Floor;
                // The origin tile must hold this facility. An empty tile or slot is logged as
                // WrongAlloc and a different building as WrongPos; only a match goes on to the
                // footprint checks.
                if (this.Tiles[current.Value.Col, current.Value.Row] == null || this.Tiles[current.Value.Col, current.Value.Row].GetBuilding(isFloorDeco) == null)
                {
                  WrongAlloc.Add(new FarmTerrain.FacilityLogInfo()
                  {
                    id = current.Value.Data.Id,
                    col = current.Value.Col,
                    row = current.Value.Row
                  });
                }
                else if (!this.Tiles[current.Value.Col, current.Value.Row].GetBuilding(isFloorDeco).Equals(current.Value))
                {
                  wrongPos = new FarmTerrain.FacilityLogInfo();
                  wrongPos.id = current.Value.Data.Id;
                  wrongPos.col = current.Value.Col;
                  wrongPos.row = current.Value.Row;
                  WrongPos.Add(wrongPos);
                }
                else
                {
                  // Walks the footprint from (Col, Row) over ColSize by RowSize tiles. For
                  // example, Col 4, ColSize 2, Row 1, RowSize 3 visits columns 4–5 and rows 1–3,
                  // six tiles in all. An empty slot or a different building is logged under
                  // WrongSize, and a tile whose building sits at (0, 0) is not compared.
                  for (int col = current.Value.Col; col < current.Value.Col + current.Value.ColSize; ++col)
                  {
                    for (int row = current.Value.Row; row < current.Value.Row + current.Value.RowSize; ++row)
                    {
                      if (this.Tiles[col, row].GetBuilding(isFloorDeco) == null)
                      {
                        facilityLogInfo = new FarmTerrain.FacilityLogInfo();
                        facilityLogInfo.id = current.Value.Data.Id;
                        facilityLogInfo.col = current.Value.Col;
                        facilityLogInfo.row = current.Value.Row;
                        WrongSize.Add(facilityLogInfo);
                      }
                      else if (this.Tiles[col, row].GetBuilding(isFloorDeco).Col != 0 || this.Tiles[col, row].GetBuilding(isFloorDeco).Row != 0)
                      {
                        if (!this.Tiles[col, row].GetBuilding(isFloorDeco).Equals(current.Value))
                        {
                          wrongPos = new FarmTerrain.FacilityLogInfo();
                          wrongPos.id = current.Value.Data.Id;
                          wrongPos.col = current.Value.Col;
                          wrongPos.row = current.Value.Row;
                          WrongSize.Add(wrongPos);
                        }
                      }
                    }
                  }
                  // Scans the entire grid for tiles, other than the origin, that hold this
                  // facility but lie outside its footprint, and logs them as DoubleLand. This
                  // makes the pass cost grow with facility count times tile count.
                  for (int col = 0; col < this.Tiles.Tiles.GetLength(0); ++col)
                  {
                    for (int row = 0; row < this.Tiles.Tiles.GetLength(1); ++row)
                    {
                      if ((col != current.Value.Col || row != current.Value.Row) && this.Tiles[col, row] != null && !(this.Tiles[col, row].GetBuilding(isFloorDeco) == null) && this.Tiles[col, row].GetBuilding(isFloorDeco).Equals(current.Value) && (col >= current.Value.Col + current.Value.ColSize || col < current.Value.Col || row >= current.Value.Row + current.Value.RowSize || row < current.Value.Row))
                      {
                        facilityLogInfo1 = new FarmTerrain.FacilityLogInfo();
                        facilityLogInfo1.id = current.Value.Data.Id;
                        facilityLogInfo1.col = current.Value.Col;
                        facilityLogInfo1.row = current.Value.Row;
                        DoubleLandFacility.Add(facilityLogInfo1);
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Facility-standard results are logged here, before the lists are cleared for the
        // tile-standard passes.
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongSize)
          Debug.LogError(string.Format("[ [Facility_Standard]  fail Facility Sync__WrongSize] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongPos)
          Debug.LogError(string.Format("[ [Facility_Standard] fail Facility Sync__WrongPos]  Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongAlloc)
          Debug.LogError(string.Format("[ [Facility_Standard] fail Facility Sync__WrongAlloc]  Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in DoubleLandFacility)
          Debug.LogError(string.Format("[ [Facility_Standard] fail Facility Sync__DoubleLand]  Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        DoubleLandFacility.Clear();
        WrongAlloc.Clear();
        WrongPos.Clear();
        WrongSize.Clear();
        yield return new WaitForSeconds(1.5f);
        // Tile-standard pass for the Facility slot: each occupied tile is checked against the
        // dictionary instead of the other way round.
        for (int col = 0; col < this.Tiles.Tiles.GetLength(0); ++col)
        {
          for (int row = 0; row < this.Tiles.Tiles.GetLength(1); ++row)
          {
            // The condition reduces to: tile present, Facility set, and a type that is neither
            // Melvator nor Livestock.
            if (this.Tiles[col, row] != null && !(this.Tiles[col, row].Facility == null) && (!(this.Tiles[col, row].Facility != null) || this.Tiles[col, row].Facility.Data.Type != FacilityType.Melvator && (!(this.Tiles[col, row].Facility != null) || this.Tiles[col, row].Facility.Data.Type != FacilityType.Livestock)))
            {
              // A tile's gridX and gridY must equal its array indices. A mismatch is logged as
              // WrongPos with the tile's stored coordinates.
              if (col != this.Tiles[col, row].gridX || row != this.Tiles[col, row].gridY)
              {
                wrongPos = new FarmTerrain.FacilityLogInfo();
                wrongPos.id = this.Tiles[col, row].Facility.Data.Id;
                wrongPos.col = this.Tiles[col, row].gridX;
                wrongPos.row = this.Tiles[col, row].gridY;
                WrongPos.Add(wrongPos);
              }
              // Set by the first dictionary entry whose value is this tile's facility by
              // reference. If it stays false, the facility is not in the dictionary, and that is
              // logged as WrongAlloc.
              bool flag = false;
              foreach (KeyValuePair<string, Facility> current in this.Facilities)
              {
                if (current.Value == this.Tiles[col, row].Facility)
                {
                  // A further entry holding the same facility instance is logged as DoubleLand
                  // only when this tile lies outside that entry's footprint.
                  if (flag)
                  {
                    if (col >= current.Value.Col + current.Value.ColSize || col < current.Value.Col || row >= current.Value.Row + current.Value.RowSize || row < current.Value.Row)
                    {
                      facilityLogInfo1 = new FarmTerrain.FacilityLogInfo();
                      facilityLogInfo1.id = this.Tiles[col, row].Facility.Data.Id;
                      facilityLogInfo1.col = col;
                      facilityLogInfo1.row = row;
                      DoubleLandFacility.Add(facilityLogInfo1);
                    }
                  }
                  else
                  {
                    flag = true;
                    // This footprint walk repeats for every tile that holds the facility. A 2 by 2
                    // facility whose four tiles all hold it runs the walk four times, and any gap
                    // found is logged once per run.
                    for (int tileCol = this.Tiles[col, row].Facility.Col; tileCol < this.Tiles[col, row].Facility.Col + this.Tiles[col, row].Facility.ColSize; ++tileCol)
                    {
                      for (int tileRow = this.Tiles[col, row].Facility.Row; tileRow < this.Tiles[col, row].Facility.Row + this.Tiles[col, row].Facility.RowSize; ++tileRow)
                      {
                        if (this.Tiles[tileCol, tileRow] == null || this.Tiles[tileCol, tileRow].Facility == null)
                        {
                          facilityLogInfo = new FarmTerrain.FacilityLogInfo();
                          facilityLogInfo.id = current.Value.Data.Id;
                          facilityLogInfo.col = current.Value.Col;
                          facilityLogInfo.row = current.Value.Row;
                          WrongSize.Add(facilityLogInfo);
                        }
                        else if (this.Tiles[tileCol, tileRow].Facility.Col != 0 || this.Tiles[tileCol, tileRow].Facility.Row != 0)
                        {
                          if (!this.Tiles[tileCol, tileRow].Facility.Equals(current.Value))
                          {
                            wrongPos = new FarmTerrain.FacilityLogInfo();
                            wrongPos.id = current.Value.Data.Id;
                            wrongPos.col = current.Value.Col;
                            wrongPos.row = current.Value.Row;
                            WrongSize.Add(wrongPos);
                          }
                        }
                      }
                    }
                  }
                }
              }
              if (!flag)
              {
                facilityLogInfo1 = new FarmTerrain.FacilityLogInfo();
                facilityLogInfo1.id = this.Tiles[col, row].Facility.Data.Id;
                facilityLogInfo1.col = col;
                facilityLogInfo1.row = row;
                WrongAlloc.Add(facilityLogInfo1);
              }
            }
          }
        }
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongSize)
          Debug.LogError(string.Format("[ [Tile_Standard]  fail Facility Sync__WrongSize] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongPos)
          Debug.LogError(string.Format("[ [Tile_Standard] fail Facility Sync__WrongPos] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongAlloc)
          Debug.LogError(string.Format("[ [Tile_Standard] fail Facility Sync__WrongAlloc] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in DoubleLandFacility)
          Debug.LogError(string.Format("[ [Tile_Standard] fail Facility Sync__DoubleLand] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        yield return new WaitForSeconds(1.5f);
        DoubleLandFacility.Clear();
        WrongAlloc.Clear();
        WrongPos.Clear();
        WrongSize.Clear();
        // Floor-slot pass: the same checks as the Facility-slot pass above, reading each tile's
        // Floor instead of its Facility.
        for (int col = 0; col < this.Tiles.Tiles.GetLength(0); ++col)
        {
          for (int row = 0; row < this.Tiles.Tiles.GetLength(1); ++row)
          {
            if (this.Tiles[col, row] != null && !(this.Tiles[col, row].Floor == null) && (!(this.Tiles[col, row].Floor != null) || this.Tiles[col, row].Floor.Data.Type != FacilityType.Melvator && (!(this.Tiles[col, row].Floor != null) || this.Tiles[col, row].Floor.Data.Type != FacilityType.Livestock)))
            {
              if (col != this.Tiles[col, row].gridX || row != this.Tiles[col, row].gridY)
              {
                wrongPos = new FarmTerrain.FacilityLogInfo();
                wrongPos.id = this.Tiles[col, row].Floor.Data.Id;
                wrongPos.col = this.Tiles[col, row].gridX;
                wrongPos.row = this.Tiles[col, row].gridY;
                WrongPos.Add(wrongPos);
              }
              bool flag = false;
              foreach (KeyValuePair<string, Facility> current in this.Facilities)
              {
                if (current.Value == this.Tiles[col, row].Floor)
                {
                  if (flag)
                  {
                    if (col >= current.Value.Col + current.Value.ColSize || col < current.Value.Col || row >= current.Value.Row + current.Value.RowSize || row < current.Value.Row)
                    {
                      facilityLogInfo1 = new FarmTerrain.FacilityLogInfo();
                      facilityLogInfo1.id = this.Tiles[col, row].Floor.Data.Id;
                      facilityLogInfo1.col = col;
                      facilityLogInfo1.row = row;
                      DoubleLandFacility.Add(facilityLogInfo1);
                    }
                  }
                  else
                  {
                    flag = true;
                    for (int tileCol = this.Tiles[col, row].Floor.Col; tileCol < this.Tiles[col, row].Floor.Col + this.Tiles[col, row].Floor.ColSize; ++tileCol)
                    {
                      for (int tileRow = this.Tiles[col, row].Floor.Row; tileRow < this.Tiles[col, row].Floor.Row + this.Tiles[col, row].Floor.RowSize; ++tileRow)
                      {
                        if (this.Tiles[tileCol, tileRow] == null || this.Tiles[tileCol, tileRow].Floor == null)
                        {
                          facilityLogInfo = new FarmTerrain.FacilityLogInfo();
                          facilityLogInfo.id = current.Value.Data.Id;
                          facilityLogInfo.col = current.Value.Col;
                          facilityLogInfo.row = current.Value.Row;
                          WrongSize.Add(facilityLogInfo);
                        }
                        else if (this.Tiles[tileCol, tileRow].Floor.Col != 0 || this.Tiles[tileCol, tileRow].Floor.Row != 0)
                        {
                          if (!this.Tiles[tileCol, tileRow].Floor.Equals(current.Value))
                          {
                            wrongPos = new FarmTerrain.FacilityLogInfo();
                            wrongPos.id = current.Value.Data.Id;
                            wrongPos.col = current.Value.Col;
                            wrongPos.row = current.Value.Row;
                            WrongSize.Add(wrongPos);
                          }
                        }
                      }
                    }
                  }
                }
              }
              if (!flag)
              {
                facilityLogInfo1 = new FarmTerrain.FacilityLogInfo();
                facilityLogInfo1.id = this.Tiles[col, row].Floor.Data.Id;
                facilityLogInfo1.col = col;
                facilityLogInfo1.row = row;
                WrongAlloc.Add(facilityLogInfo1);
              }
            }
          }
        }
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongSize)
          Debug.LogError(string.Format("[ [Tile_Standard]  fail Floor Sync__WrongSize] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongPos)
          Debug.LogError(string.Format("[ [Tile_Standard] fail Floor Sync__WrongPos] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in WrongAlloc)
          Debug.LogError(string.Format("[ [Tile_Standard] fail Floor Sync__WrongAlloc] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        foreach (FarmTerrain.FacilityLogInfo logInfo in DoubleLandFacility)
          Debug.LogError(string.Format("[ [Tile_Standard] fail Floor Sync__DoubleLand] Col: {0} Row: {1} ObjectId: {2}", logInfo.col, logInfo.row, logInfo.id));
        // Longer pause before the next full cycle. The flag is read again only at the top of the
        // loop, so turning it off takes effect after this wait.
        yield return new WaitForSeconds(4f);
      }
      else
        yield return null;
    }
  }

  /// <summary>
  /// One logged mismatch: the facility's data id plus either its origin or the tile coordinate,
  /// depending on which check produced it.
  /// </summary>
  public struct FacilityLogInfo
  {
    public int col;
    public int row;
    public string id;
  }
}
