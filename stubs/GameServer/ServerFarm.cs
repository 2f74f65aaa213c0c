// Stand-in for the farm scene while the server runs an action: the facility rules
// (UserSchema.IsLandableClient) read the grid of Farm.Instance.Terrain, which only the client's scene
// holds. For each request the stored user's placed facilities are laid on a new grid cell by cell
// (TileMgr.SetFacilityTile, as FarmTerrain.AddFacility lays the client's), and the farm's grid is put back after.
using System;
using System.Collections.Generic;
using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using UnityEngine;

namespace GameServer
{
    public class ServerFarm : IDisposable
    {
        readonly Farm farm;
        readonly bool created;
        readonly FarmTerrain clientTerrain;
        readonly List<GameObject> placed = new List<GameObject>();

        public ServerFarm(UserSchema user)
        {
            farm = Farm.Instance;
            created = farm == null;
            if (created)
                farm = new GameObject("Farm").AddComponent<Farm>();
            clientTerrain = farm.Terrain;
            farm.Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
            if (user == null || user.Facility == null)
                return;
            foreach (KeyValuePair<string, FacilityModel> pair in user.Facility)
            {
                FacilityData data;
                FacilityModel model = pair.Value;
                if (model.DeletedAt > 0L || model.IsStored || !ConstData.Instance.Facility.TryGetValue(model.DataId, out data))
                    continue;
                // Livestock and units take no cells (FarmTerrain.RemoveFacility).
                if (data.Type == FacilityType.Livestock || data.Type == FacilityType.Melvator)
                    continue;
                var facility = new GameObject(pair.Key).AddComponent<PlacedFacility>();
                facility.Place(pair.Key, model, data);
                placed.Add(facility.gameObject);
                farm.Terrain.Tiles.SetFacilityTile(model.Col, model.Row, facility);
            }
        }

        public void Dispose()
        {
            foreach (GameObject go in placed)
                UnityEngine.Object.DestroyImmediate(go);
            farm.Terrain = clientTerrain;
            if (created)
                UnityEngine.Object.DestroyImmediate(farm.gameObject);
        }

        /// <summary>A stored facility as the grid holds it: its id, model and data, with no scene behind it.</summary>
        class PlacedFacility : Facility
        {
            public void Place(string objectId, FacilityModel model, FacilityData data)
            {
                ObjectId = objectId;
                DataId = model.DataId;
                Model = model;
                Data = data;
            }
        }
    }
}
