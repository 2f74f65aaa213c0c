/*
 * Drives the marker object laid over one facility during layout edit mode. A shown marker has its
 * facility lifted by RaiseHeight, with any cage livestock gathered onto the facility; a hidden one
 * has the facility set back on its grid position, the livestock returned to their recorded
 * positions, and the marker added to MarkingObjMgr.CurHideMarkingObjs. Clicking a marker shows
 * every other marker through MarkingObjMgr, then hides this one.
 */
using Melvator.Farm;
using Melvator.Types;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UI.FloatingUI;

public enum CurState
{
	Show,
	Hide,
}

public class MarkingObj : MonoBehaviour
{
	public GameObject		FacilityObject;
	public Facility 		facility;
	/// <summary>
	/// Parallel lists: LivestockOriginPos[i] is where Livestocks[i] stands while the cage is not
	/// lifted, and every add or clear touches both so the indexes stay matched.
	/// </summary>
	private List<Livestock>	Livestocks = new List<Livestock>();
	private List<Vector3>	LivestockOriginPos = new List<Vector3>();
	public Vector3			FacilityOriginPos;
	public FacilityType		FacilityType;
	public CurState			CurState;

	private float			RaiseHeight;

	/// <summary>
	/// Init must run before the show and hide methods, which read the facility, type and origin set
	/// here. The marker is scaled to the facility footprint: RowSize 3 and ColSize 2 give a scale
	/// of (3, 2, 1).
	/// </summary>
	public void Init(GameObject facilityObject, Vector3 facilityPos, FacilityType type, float raiseHeight)
	{
		FacilityObject = facilityObject;
		FacilityType = type;
		FacilityOriginPos = facilityPos;
		RaiseHeight = raiseHeight;

		facility = facilityObject.GetComponent<Facility>();

		if (FacilityType == FacilityType.Cage && facility != null)
			InitLiveStocks();

		if (facility != null && type != FacilityType.ObstacleArea)
		{
			// Obstacle은 1x1인데 이 코드를 적용시키면 5x5로 뜬다.
			gameObject.transform.localScale = new Vector3(facility.RowSize, facility.ColSize, 1);
		}
		else
			gameObject.transform.localScale = new Vector3(1, 1, 1);
	}

	void InitLiveStocks()
	{
		Livestocks.Clear();
		LivestockOriginPos.Clear();

		Cage cage = facility as Cage;
		
		if (cage != null)
		{
			for (int i = 0; i < cage.Model.Livestocks.Count; i++)
			{
				string tempId = cage.Model.Livestocks[i];
				// Ids that are not on the terrain, or whose facility is not a Livestock, are
				// skipped without an entry in either list.
				if (!Farm.Instance.Terrain.Facilities.ContainsKey(tempId))
					continue;


				Livestock tempLivestock = Farm.Instance.Terrain.Facilities[tempId] as Livestock;


				if (null == tempLivestock)
					continue;

				Livestocks.Add(tempLivestock);
				LivestockOriginPos.Add(tempLivestock.gameObject.transform.position);
			}
		}
	}

	public void AddLiveStocks(Livestock livestock)
	{
		if (livestock == null || Livestocks == null || LivestockOriginPos == null)
			return;

		Livestocks.Add(livestock);
		LivestockOriginPos.Add(livestock.gameObject.transform.position);
	}

	public void SetRenderer()
	{
		Renderer ThisRenderer = gameObject.GetComponent<Renderer>();

		if (ThisRenderer == null)
			return;

		// The render queue and the fallback colour below are written to sharedMaterial, so they
		// change every renderer that shares that material.
		if (ThisRenderer.sharedMaterial.renderQueue != 2000)
		{
			ThisRenderer.sharedMaterial.renderQueue = 2000;
		}

		EditModeMgr EditModeMgr = Farm.Instance.EditModeMgr;
		Dictionary<FacilityType, Material> FacilityMaterials = EditModeMgr.GetFacilityTypeMaterials();
		Dictionary<DecoType, Material> DecoMaterials = EditModeMgr.GetDecoTypeMaterials();

		if (FacilityMaterials == null || DecoMaterials == null)
			return;

		Material tempMaterial = null;
		// Types without their own material keep the current material and only get a colour, chosen
		// by whether the edit mode is in its floor state.
		if (!FacilityMaterials.TryGetValue(this.FacilityType, out tempMaterial))
		{
			if (EditModeMgr.CurModeState == EditModeState.Floor)
				ThisRenderer.sharedMaterial.color = new Color(62f / 255f, 89f / 255f, 54f / 255f); //  Marking된 Floor의 Color값.
			else
				ThisRenderer.sharedMaterial.color = new Color(255f / 255f, 55f / 255f, 39f / 255f); //Rgb값 255,55,39 Color.red와 유사.
			return;
		}
	
		ThisRenderer.sharedMaterial = tempMaterial;
			
		if (FacilityType == FacilityType.Deco)
		{
			// Decorations swap in a material picked by DecoType, and an unknown DecoType keeps the
			// facility-type material; with no facility, tempMaterial still holds the facility-type
			// material, so the assignment below changes nothing.
			if (facility != null && !DecoMaterials.TryGetValue(facility.Data.DecoType, out tempMaterial))
				return;
			
			ThisRenderer.sharedMaterial = tempMaterial;
		}
	}

	public void HideMarkingShowFacility()
	{
		if (FacilityObject == null)
			return;

		MarkingObjMgr MarkingMgr = Farm.Instance.EditModeMgr.MarkingObjMgr;

		// Obstacle areas, and markers without a Facility component, go back to the saved origin;
		// other facilities are placed from their Col, Row and sizes through
		// Coordinate.CalcStructPosition.
		if (FacilityType == FacilityType.ObstacleArea || facility == null)
			FacilityObject.transform.position = FacilityOriginPos;
		else
			FacilityObject.transform.position = Coordinate.CalcStructPosition(facility.Col, facility.Row, facility.ColSize, facility.RowSize);

		MarkingMgr.CurHideMarkingObjs.Add(this);
		
		if (FacilityType == FacilityType.Cage && facility != null)
			ShowLivestocks();

		gameObject.SetActive(false);
		CurState = CurState.Hide;
	}

	public void ShowLivestocks()
	{
		for (int i = 0; i < Livestocks.Count; i++)
		{
				Livestocks[i].transform.position = LivestockOriginPos[i];
		}
	}

	public void ShowMarkingHideFacility()
	{
		if (FacilityObject == null)
			return;

		// Keeps CurHideMarkingObjs holding only hidden markers, the counterpart of the Add in
		// HideMarkingShowFacility.
		if (Farm.Instance.EditModeMgr.MarkingObjMgr.CurHideMarkingObjs.Contains(this))
			Farm.Instance.EditModeMgr.MarkingObjMgr.CurHideMarkingObjs.Remove(this);

		FacilityObject.transform.position = new Vector3(FacilityOriginPos.x, FacilityOriginPos.y + RaiseHeight, FacilityOriginPos.z);

		gameObject.SetActive(true);
		if (FacilityType == FacilityType.Cage && facility != null)
			HideLiveStocks();

		CurState = CurState.Show;
	}

	public void HideLiveStocks()
	{
		for (int i = 0; i < Livestocks.Count; i++)
		{
			// Every livestock is stacked on the lifted facility's position, so their own positions
			// must already be recorded for ShowLivestocks to restore them.
			Livestocks[i].transform.position = FacilityObject.transform.position;
		}
	}

	public void MoveMarkingObject()
	{
		if (FacilityObject == null)
			return;

		if (FacilityType == FacilityType.ObstacleArea)
			return;

		Facility facility = FacilityObject.GetComponent<Facility>();

		if (facility == null)
			return;

		// The facility's current position becomes the new origin, so later hides and lifts start
		// from where it was moved; this local facility shadows the field and is read fresh from
		// FacilityObject.
		FacilityOriginPos = facility.transform.position;
		
		gameObject.transform.localScale = new Vector3(facility.RowSize, facility.ColSize, 1f);
		gameObject.transform.position = FacilityOriginPos;

		if (FacilityType == FacilityType.Cage && facility != null)
			RefreshLiveStocksPos();
	}

	private void RefreshLiveStocksPos()
	{
		LivestockOriginPos.Clear();
		for (int i = 0; i < Livestocks.Count; ++i)
		{
			LivestockOriginPos.Add(Livestocks[i].transform.position);
		}
	}

	public void OnClick()
	{
		if (FacilityType == FacilityType.ObstacleArea)
			return;

		// In the floor state any floating floor is landed and ended first; otherwise the edit-mode
		// floating UI is hidden before the markers change.
		if (Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor)
		{
			Farm.Instance.EditModeMgr.FloorMode.LandFloating();
			Farm.Instance.EditModeMgr.FloorMode.EndFloating();
		}
		else
		{
			FloatingUI.Instance.EditMode.Hide();
		}

		Farm.Instance.EditModeMgr.MarkingObjMgr.AllShowMarkingHideFacility();

		HideMarkingShowFacility();
	}
}
