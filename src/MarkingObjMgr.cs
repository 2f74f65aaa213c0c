/*
 * Builds one marker per placed building and one per grid square of each unexpanded farm area, and
 * keeps them in lists so edit mode can swap buildings for markers and back. AllocMarkingObjs
 * creates every marker with the marker hidden and the building shown. StartMarkingMode shows all
 * markers and turns off effect renderers, EndMarkingMode reverses both, and DestroyMarkingObjs
 * restores the buildings, destroys the markers and clears the mode flag. The IsOnMarkingMode flag
 * makes repeated start or end calls do nothing. Buildings added or stored during editing gain or
 * lose markers through AddMarkingObject and OnDecoStoreAll.
 */
using Melvator.Effect;
using Melvator.Farm;
using Melvator.UI.FloatingUI;
using Melvator.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Types = Melvator.Types;

public class MarkingObjMgr
{
    /// <summary>
    /// Set by StartMarkingMode and cleared by EndMarkingMode and DestroyMarkingObjs;
    /// AllShowMarkingHideFacility does nothing while it is false.
    /// </summary>
    public bool IsOnMarkingMode = false;

    public List<MarkingObj> CurHideMarkingObjs = new List<MarkingObj>(); //현재 Hide된 MarkingObj들
    public List<MarkingObj> AllMarkingObjs = new List<MarkingObj>(); //모든 MarkingObj들
    /// <summary>
    /// Livestock added later is attached to the entry here whose facility equals its cage.
    /// </summary>
    public List<MarkingObj> CageMarkingObjs = new List<MarkingObj>(); //Cage MarkingObj들

    public float FacilityRaiseHeight = 100F; //MarkingObj 띄우는 높이

    public MarkingObjMgr()
    {
    }

    /// <summary>
    /// Must run before StartMarkingMode, because start and end only walk markers created here or by
    /// AddMarkingObject. Calling it twice without DestroyMarkingObjs in between adds a second
    /// marker for every building.
    /// </summary>
    public void AllocMarkingObjs(EditModeMgr editmodeMgr)
    {
        //해당 리소스 찾음
        GameObject objMarkingObj = Assets.Load<GameObject>("Marking/MarkingObj.prefab");
        GameObject objObstMarking = Assets.Load<GameObject>("Marking/ObstacleMarkingObj.prefab");

        // Both modes receive the building marker's material and the obstacle marker's material;
        // DestroyMarkingObjs later asks both modes to destroy them.
        editmodeMgr.FloorMode.AllocMarkingMaterials(objMarkingObj.GetComponent<Renderer>().sharedMaterial, objObstMarking.GetComponent<Renderer>().sharedMaterial);
        editmodeMgr.LandScapeMode.AllocMarkingMaterials(objMarkingObj.GetComponent<Renderer>().sharedMaterial, objObstMarking.GetComponent<Renderer>().sharedMaterial);

        //모든 Facility 마킹
        foreach (var item in Farm.Instance.Terrain.Facilities)
        {
            Facility facility = item.Value;
            if (facility == null)
            {
                continue;
            }
            if (EditModeBase.IsFloorType(facility.Data))
            {
                continue;
            }
            // Floor types, livestock and Melvator-type buildings get no marker of their own here.
            if (facility.Data.Type == Types.FacilityType.Livestock || facility.Data.Type == Types.FacilityType.Melvator)
            {
                continue;
            }

            GameObject objMark = (GameObject)GameObject.Instantiate(objMarkingObj);
            MarkingObj markObj = objMark.GetComponent<MarkingObj>();
            markObj.gameObject.hideFlags = HideFlags.HideInHierarchy;
            Vector3 pos = facility.gameObject.transform.position;
            objMark.transform.position = pos;
            if (markObj != null)
            {
                markObj.Init(facility.gameObject, pos, facility.Data.Type, FacilityRaiseHeight);
            }
            // Every marker starts hidden with its building shown, so the farm looks unchanged
            // until StartMarkingMode.
            markObj.HideMarkingShowFacility();
            AllMarkingObjs.Add(markObj);
            // Cage markers are also kept in CageMarkingObjs so that livestock can later be
            // attached to them.
            if (facility.Data.Type == Types.FacilityType.Cage)
            {
                CageMarkingObjs.Add(markObj);
            }
        }

        //updateArea 마킹
        foreach (var updateAreaObject in Farm.Instance.AreaManager.areaObject)
        {
            if (updateAreaObject.Value == null)
            {
                continue;
            }

            // Areas the user has already expanded need no obstacle marker; a null ExpandedAreas
            // list counts as nothing expanded.
            bool isExpANdedArea = User.Instance.Area.ExpandedAreas != null && User.Instance.Area.ExpandedAreas.Contains(updateAreaObject.Key);
            if (isExpANdedArea == true)
            {
                continue;
            }

            Melvator.Data.FarmAreaData areaData;
            // Areas with no entry in the constant area data get no markers.
            if (Melvator.Data.ConstData.Instance.FarmArea.TryGetValue(updateAreaObject.Key, out areaData) == false)
            {
                continue;
            }

            // One obstacle marker per grid square of the area: an area with 6 positions gets 6
            // markers. Each sits at the 1x1 structure position for its column and row, but all are
            // initialised with the same area object and that object's position.
            for (int i = 0; i < areaData.Positions.Count; i++)
            {
                var areapos = areaData.Positions[i];
                GameObject areaObject = (GameObject)GameObject.Instantiate(objObstMarking);
                MarkingObj markObj = areaObject.GetComponent<MarkingObj>();
                markObj.gameObject.hideFlags = HideFlags.HideInHierarchy;
                
                areaObject.transform.position = Coordinate.CalcStructPosition(areapos.Col, areapos.Row, 1, 1);
                if (markObj != null)
                {
                    markObj.Init(updateAreaObject.Value.gameObject, updateAreaObject.Value.transform.position, Types.FacilityType.ObstacleArea, FacilityRaiseHeight);
                }
                markObj.HideMarkingShowFacility();
                AllMarkingObjs.Add(markObj);
            }
        }
    }

    /// <summary>
    /// Frees everything made by AllocMarkingObjs and AddMarkingObject, and asks both modes to
    /// destroy the materials they were given.
    /// </summary>
    public void DestroyMarkingObjs(EditModeMgr editmodeMgr)
    {
        for (int i = 0; i < AllMarkingObjs.Count; i++)
        {
            if (AllMarkingObjs[i] == null)
            {
                continue;
            }
            // The building is shown again before its marker is destroyed, so it is never left
            // hidden.
            AllMarkingObjs[i].HideMarkingShowFacility();
            MonoBehaviour.DestroyImmediate(AllMarkingObjs[i].gameObject);
            AllMarkingObjs[i] = null;
        }
        AllMarkingObjs.Clear();
        CurHideMarkingObjs.Clear();
        CageMarkingObjs.Clear();

        editmodeMgr.LandScapeMode.DestroyMarkingMaterials();
        editmodeMgr.FloorMode.DestroyMarkingMaterials();

        IsOnMarkingMode = false;
    }

    //Marking 보여줌
    public void StartMarkingMode()
    {
        // A second call while marking mode is already on does nothing.
        if (IsOnMarkingMode)
        {
            return;
        }

        //markingmode 초기화 및 시설물과 마킹 바꿔치기
        for (int i = 0; i < AllMarkingObjs.Count; i++)
        {
            // Markers whose building object is gone are left untouched.
            if (AllMarkingObjs[i] == null || AllMarkingObjs[i].FacilityObject == null)
            {
                continue;
            }
            AllMarkingObjs[i].ShowMarkingHideFacility();
        }

        // Effect renderers stay off for as long as the markers are shown.
        SetEnableEffect(false);

        IsOnMarkingMode = true;
    }

    //Marking 숨김
    public void EndMarkingMode()
    {
        if (!IsOnMarkingMode)
        {
            return;
        }

        //markingmode 초기화 및 시설물과 마킹 바꿔치기
        for (int i = 0; i < AllMarkingObjs.Count; i++)
        {
            if (AllMarkingObjs[i] == null || AllMarkingObjs[i].FacilityObject == null)
            {
                continue;
            }
            // Only markers in the Show state are swapped back; hidden ones already show their
            // building.
            if (AllMarkingObjs[i].CurState == CurState.Show)
            {
                AllMarkingObjs[i].HideMarkingShowFacility();
            }
        }
        // The hidden markers already show their building, so their list is simply emptied.
        CurHideMarkingObjs.Clear();

        SetEnableEffect(true);

        IsOnMarkingMode = false;
    }

    // 숨겨진 MarkingObject를 모두 원위치 한다..
    public void AllShowMarkingHideFacility()
    {
        if (CurHideMarkingObjs == null)
        {
            return;
        }

        if (IsOnMarkingMode == false)
        {
            return;
        }

        int count = CurHideMarkingObjs.Count;

        // Takes and removes the first entry once per entry counted at the start. A null entry
        // stops the loop early, and the final Clear drops whatever is left.
        for (int i = count - 1; i >= 0; --i)
        {
            MarkingObj markingObj = CurHideMarkingObjs.FirstOrDefault();
            CurHideMarkingObjs.Remove(markingObj);

            if (markingObj == null)
            {
                break;
            }

            // Only markers still in the Hide state are shown again.
            if (markingObj.CurState == CurState.Hide)
            {
                markingObj.ShowMarkingHideFacility();
            }
        }

        CurHideMarkingObjs.Clear();
    }

    //Marking 위치 옮김
    public MarkingObj MoveMarkingObject(Facility facility)
    {
        MarkingObj marking;
        marking = AllMarkingObjs.Find(x => x.FacilityObject.Equals(facility.gameObject) == true);

        if (marking == null)
        {
            return null;
        }

        marking.MoveMarkingObject();
        return marking;
    }

    public void HideMarkingShowFacility(Facility facility)
    {
        MarkingObj marking;
        marking = AllMarkingObjs.Find(x => x.FacilityObject.Equals(facility.gameObject) == true);

        if (marking == null)
        {
            return;
        }

        marking.HideMarkingShowFacility();
    }

    /// <summary>
    /// Asks every non-null marker to set its renderer again.
    /// </summary>
    public void ResetRenders()
    {
        for (int i = 0; i < AllMarkingObjs.Count; i++)
        {
            if (AllMarkingObjs[i] == null)
            {
                continue;
            }

            AllMarkingObjs[i].SetRenderer();
        }
    }

    //Marking 오브젝트 추가
    public void AddMarkingObject(Facility facility)
    {
        if (facility == null)
        {
            return;
        }

        if (EditModeBase.IsFloorType(facility.Data) == true)
        {
            return;
        }

        if (facility.Data.Type == Types.FacilityType.Melvator)
        {
            return;
        }

        if (facility.Data.Type == Types.FacilityType.Livestock)
        {
            Livestock livestock = facility as Livestock;
            if (livestock == null)
            {
                return;
            }

            Cage cage = livestock.GetCage();
            if (cage == null)
            {
                return;
            }

            Facility cageFacility = cage as Facility;

            for (int i = 0; i < CageMarkingObjs.Count; i++)
            {
                if (CageMarkingObjs[i] == null || CageMarkingObjs[i].facility == null)
                {
                    continue;
                }

                if (CageMarkingObjs[i].facility.Equals(cageFacility))
                {
                    CageMarkingObjs[i].AddLiveStocks(livestock);
                    break;
                }
            }

            return;
        }

        GameObject markingPrefab = Assets.Load<GameObject>("Marking/MarkingObj.prefab");
        // Every temporarily hidden marker is restored before the new marker is made.
        AllShowMarkingHideFacility(); //모든 마킹 원위치 시켜서 잠식되지 않도록

        GameObject obj = (GameObject)GameObject.Instantiate(markingPrefab);
        var pos = facility.gameObject.transform.position;
        obj.transform.position = pos;

        MarkingObj markingObj = obj.GetComponent<MarkingObj>();
        markingObj.gameObject.hideFlags = HideFlags.HideInHierarchy;

        if (markingObj != null)
        {
            // The new marker starts at the building's current position with its renderer set,
            // hidden, so the building stays visible.
            markingObj.Init(facility.gameObject, pos, facility.Data.Type, FacilityRaiseHeight);
            markingObj.SetRenderer();
            markingObj.HideMarkingShowFacility();
        }
        AllMarkingObjs.Add(markingObj);
        if (facility.Data.Type == Types.FacilityType.Cage)
        {
            CageMarkingObjs.Add(markingObj);
        }
    }

    /// <summary>
    /// Destroys the marker of every Deco building and removes it from both lists, except markers
    /// whose building ObjectId is in landFailIdList. For example, with Deco markers for ids "a" and
    /// "b" and a list holding "b", only the marker for "a" goes. Deco markers with no facility are
    /// also removed, and null entries are dropped from CurHideMarkingObjs only. Both loops run
    /// backwards so RemoveAt never skips an entry.
    /// </summary>
    public void OnDecoStoreAll(List<string> landFailIdList)
    {
        for (int i = AllMarkingObjs.Count - 1; i >= 0 ; i--)
        {
            if (AllMarkingObjs[i] == null)
            {
                continue;
            }

            if (AllMarkingObjs[i].FacilityType != Types.FacilityType.Deco)
            {
                continue;
            }

            if (AllMarkingObjs[i].facility != null && landFailIdList.Contains(AllMarkingObjs[i].facility.ObjectId) == true)
            {
                continue;
            }

            MonoBehaviour.DestroyImmediate(AllMarkingObjs[i].gameObject);
            AllMarkingObjs.RemoveAt(i);
        }

        for (int i = CurHideMarkingObjs.Count - 1; i >= 0; i--)
        {
            if (CurHideMarkingObjs[i] == null)
            {
                CurHideMarkingObjs.RemoveAt(i);
                continue;
            }
            if (CurHideMarkingObjs[i].FacilityType != Types.FacilityType.Deco)
            {
                continue;
            }

            if (CurHideMarkingObjs[i].facility != null && landFailIdList.Contains(CurHideMarkingObjs[i].facility.ObjectId) == true)
            {
                continue;
            }

            MonoBehaviour.DestroyImmediate(CurHideMarkingObjs[i].gameObject);
            CurHideMarkingObjs.RemoveAt(i);
        }
    }

    /// <summary>
    /// Enables or disables the Renderer on each effect's object in the shared effect list; null
    /// entries and effects with no Renderer are skipped, and a null list does nothing.
    /// </summary>
    public void SetEnableEffect(bool visible)
    {
        if (StaticObjects.Instance.EffectList != null)
        {
            for (int i = 0; i < StaticObjects.Instance.EffectList.Count; i++)
            {
                if(StaticObjects.Instance.EffectList[i] == null)
                {
                    continue;
                }
                Effect eff = StaticObjects.Instance.EffectList[i];
                if (eff == null)
                {
                    continue;
                }

                Renderer renderer = eff.gameObject.GetComponent<Renderer>();
                if (renderer == null)
                {
                    continue;
                }
                renderer.enabled = visible;
            }
        }
    }
}
