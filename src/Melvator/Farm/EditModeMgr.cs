/*
 * StartEditMode and EndEditMode bracket an editing session. Within a session, ChangeMode swaps
 * between LandScapeMode and FloorMode, and it lands and ends the outgoing mode before CurModeState
 * changes. Clicking a facility records its cell and rotation in the shared
 * StaticObjects.FacilitySelected list. TryLandAllEdit later lands every floating entry at its
 * floating cell, or reverts all of them if any one cannot be placed. Changed moves go to the
 * server in one FacilityLandAllAction, and the response updates models, terrain, fences and
 * markings. The selected list and FacilitySelectedObjectId are rebuilt by UpdateExceptObjectId and
 * emptied together by ClearSelectedList.
 */
using System.Collections.Generic;
using Melvator.Action;
using Melvator.GameAction.Facility;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 농장 편집 모드. 시설 배치 모드(LandScapeMode)와 바닥 모드(FloorMode)를 오가며, 선택된 시설 목록
    /// (StaticObjects.FacilitySelected)과 그 테두리, 터치 우선순위, 겹침 검사에서 뺄 시설 목록을 관리한다.
    /// 바닥 모드에서는 다른 시설을 마킹으로 바꿔 보여 주고(MarkingObjMgr), 마킹이 없는 시설은 반투명하게 그린다.
    /// </summary>
    public class EditModeMgr
    {
        /// <summary>
        /// 선택된 시설이 겹친 다른 오브젝트보다 먼저 터치되도록 주는 우선순위.
        /// </summary>
        private const int SelectedHitPriority = 100;

        /// <summary>
        /// Starts as LandScape, and StartEditMode and EndEditMode both set it back to LandScape.
        /// CurMode reads it to pick the mode object.
        /// </summary>
        public EditModeState CurModeState = EditModeState.LandScape;
        public MarkingObjMgr MarkingObjMgr = new MarkingObjMgr();
        public EditModeLandScape LandScapeMode = new EditModeLandScape();
        public EditModeFloor FloorMode = new EditModeFloor();

        /// <summary>
        /// Guards StartEditMode, EndEditMode, OnClickFarm, OnClickFacility and ClearAllEdit. A
        /// second start or a second end returns at once.
        /// </summary>
        private bool isOnEditMode;

        /// <summary>
        /// Any state other than Floor maps to LandScapeMode. So the materials and landing calls
        /// follow whatever CurModeState holds at the moment of the call.
        /// </summary>
        private EditModeBase CurMode
        {
            get { return CurModeState == EditModeState.Floor ? (EditModeBase)FloorMode : LandScapeMode; }
        }

        public bool IsOnEditMode()
        {
            return isOnEditMode;
        }

        public bool IsOnMarkingMode()
        {
            return MarkingObjMgr.IsOnMarkingMode;
        }

        /// <summary>
        /// Translucence applies only while a session is open and in Floor state. EndEditMode resets
        /// both before recoloring.
        /// </summary>
        public bool IsOnTranslucenceMode()
        {
            return isOnEditMode && CurModeState == EditModeState.Floor;
        }

        /// <summary>
        /// Each mode keeps its own material dictionaries. These return the current mode's set,
        /// which is null until that mode allocates it.
        /// </summary>
        public Dictionary<FacilityType, Material> GetFacilityTypeMaterials()
        {
            return CurMode.FacilityTypeMaterials;
        }

        public Dictionary<DecoType, Material> GetDecoTypeMaterials()
        {
            return CurMode.DecoTypeMaterials;
        }

        public void StartEditMode()
        {
            if (isOnEditMode)
            {
                return;
            }
            // Outside objects are landed and the selection is cleared before the marking objects
            // are built. So the session opens in LandScape state with nothing floating or
            // selected.
            FloatingUI.Instance.HideAll();
            Farm.Instance.LandAll();
            isOnEditMode = true;
            CurModeState = EditModeState.LandScape;
            ClearSelectedList();
            MarkingObjMgr.AllocMarkingObjs(this);
            Farm.Instance.ShowGrid();
        }

        public void EndEditMode()
        {
            if (!isOnEditMode)
            {
                return;
            }
            // The current mode lands before the marking objects are destroyed. The flag is cleared
            // before UpdateTranslucence, so IsOnTranslucenceMode already reports false while
            // livestock and the Melvator are recolored.
            CurMode.LandFloating();
            CurMode.EndFloating();
            MarkingObjMgr.EndMarkingMode();
            MarkingObjMgr.DestroyMarkingObjs(this);
            isOnEditMode = false;
            CurModeState = EditModeState.LandScape;
            UpdateTranslucence();
            Farm.Instance.HideGrid();
        }

        /// <summary>
        /// 지금 모드에서 떠 있던 시설을 내려놓고 모드를 바꾼다. 바닥 모드에서만 마킹을 보여 준다.
        /// </summary>
        public void ChangeMode(EditModeState state)
        {
            // Both calls must run while CurModeState still names the outgoing mode, because
            // CurMode is read from it. Switching first would land through the wrong mode.
            CurMode.LandFloating();
            CurMode.EndFloating();
            CurModeState = state;
            // Markings show only in Floor mode. ResetRenders and the recolor run in either
            // direction.
            if (state == EditModeState.Floor)
            {
                MarkingObjMgr.StartMarkingMode();
            }
            else
            {
                MarkingObjMgr.EndMarkingMode();
            }
            MarkingObjMgr.ResetRenders();
            UpdateTranslucence();
        }

        /// <summary>
        /// Only livestock and Melvator facilities are recolored, since they have no marking and are
        /// drawn translucent in Floor mode. Null entries are skipped.
        /// </summary>
        private void UpdateTranslucence()
        {
            foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
            {
                if (pair.Value != null && EditModeBase.IsTranslucenceType(pair.Value.Data))
                {
                    pair.Value.ChangeNormalColor();
                }
            }
        }

        /// <summary>
        /// 빈 땅을 누르면 고리 UI를 닫으며 선택된 시설을 내려놓고, 잠깐 드러낸 시설을 다시 마킹으로 바꾼다.
        /// </summary>
        public void OnClickFarm()
        {
            if (!isOnEditMode)
            {
                return;
            }
            FloatingUI.Instance.EditMode.Hide();
            MarkingObjMgr.AllShowMarkingHideFacility();
        }

        /// <summary>
        /// 누른 시설을 선택해 띄우고 고리 UI를 연다. 이미 선택된 시설이면 고리 UI만 다시 연다.
        /// 바닥 모드에서는 바닥만 고를 수 있고, 떠 있던 다른 바닥은 먼저 내려놓는다.
        /// </summary>
        public void OnClickFacility(Facility facility)
        {
            if (!isOnEditMode || facility == null)
            {
                return;
            }
            // In Floor mode only floor decorations respond. Picking a different floor first lands
            // the floating one and drops the old selection, so the old floor does not stay
            // floating beside the new one.
            if (CurModeState == EditModeState.Floor)
            {
                if (!EditModeBase.IsFloorType(facility.Data))
                {
                    return;
                }
                if (FloorMode.FloatingFacility != null && FloorMode.FloatingFacility != facility)
                {
                    FloorMode.LandFloating();
                    ClearSelectedList();
                }
                FloorMode.FloatingFacility = facility;
            }
            // A facility already in the list skips straight to reopening the ring UI. Otherwise
            // TryLandAllEdit(true) lands and clears the earlier selection. The new entry then
            // records Col, Row and IsRotate as they are now. TryLandAllEdit later reverts to these
            // values and compares against them.
            if (FindSelected(facility) == null)
            {
                TryLandAllEdit(true);
                facility.IsFloating = true;
                facility.prevRotate = facility.IsRotate;
                StaticObjects.Instance.FacilitySelected.Add(new FacilityEditInfo
                {
                    Facility = facility,
                    OriginalCol = facility.Col,
                    OriginalRow = facility.Row,
                    IsRotate = facility.IsRotate
                });
                // Border, excluded ids and hit priority are refreshed only after the entry is in
                // the list, because each of these walks FacilitySelected.
                MarkingObjMgr.HideMarkingShowFacility(facility);
                UpdateSelectedMarksEdit();
                UpdateExceptObjectId();
                UpdateHitPriority();
            }
            FloatingUI.Instance.EditMode.Show(facility.gameObject);
        }

        public void OnAddFacility(Facility facility)
        {
            MarkingObjMgr.AddMarkingObject(facility);
        }

        public void OnMoveFacility(Facility facility)
        {
            MarkingObjMgr.MoveMarkingObject(facility);
        }

        public void OnLandFacility(Facility facility)
        {
            // Drops the floor mode's reference and the field border. The entry itself stays in the
            // selected list until ClearSelectedList runs.
            if (FloorMode.FloatingFacility == facility)
            {
                FloorMode.FloatingFacility = null;
            }
            ClearSelectedMarks(facility);
        }

        public void OnDecoStoreAll(List<string> landFailIdList)
        {
            ClearSelectedList();
            MarkingObjMgr.OnDecoStoreAll(landFailIdList);
        }

        /// <summary>
        /// 상점이 열려 있는 동안은 선택을 내려놓고 편집 버튼을 숨긴다.
        /// </summary>
        public void OnShopOpen(bool isOpen)
        {
            // Opening the shop lands and ends the current mode. Closing it only brings the buttons
            // back.
            if (isOpen)
            {
                CurMode.LandFloating();
                CurMode.EndFloating();
            }
            SetBtnUIs(!isOpen);
        }

        public void SetBtnUIs(bool isActive)
        {
            FarmUI farmUI = FarmUI.Instance;
            // Each button is toggled only if it is present.
            if (farmUI.BtnEditModeOff != null)
            {
                farmUI.BtnEditModeOff.SetActive(isActive);
            }
            if (farmUI.BtnDecoStoreAll != null)
            {
                farmUI.BtnDecoStoreAll.SetActive(isActive);
            }
        }

        /// <summary>
        /// 선택을 모두 푼다. isLand 면 먼저 내려놓고, isContinueFloor 면 바닥 이어 깔기 상태를 남긴다.
        /// 편집 모드가 아닐 때는 아무 일도 하지 않는다.
        /// </summary>
        public void ClearAllEdit(bool isLand, bool isContinueFloor)
        {
            if (!isOnEditMode)
            {
                return;
            }
            // Landing passes false so that the list is cleared once, on the next line, after
            // landing.
            if (isLand)
            {
                TryLandAllEdit(false);
            }
            ClearSelectedList();
            // Keeping the continue flags lets the next floor be floated beside the one just
            // placed. Otherwise FloorMode.EndFloating resets them, and it also clears the already
            // empty list again.
            if (!isContinueFloor)
            {
                FloorMode.EndFloating();
            }
            FloatingUI.Instance.EditMode.HideNoLand();
            MarkingObjMgr.AllShowMarkingHideFacility();
        }

        /// <summary>
        /// 선택된 시설의 테두리와 우선순위를 되돌리고 선택 목록을 비운다.
        /// </summary>
        public void ClearSelectedList()
        {
            List<FacilityEditInfo> selected = StaticObjects.Instance.FacilitySelected;
            for (int i = 0; i < selected.Count; i++)
            {
                DestroyBorder(selected[i]);
                Facility facility = selected[i].Facility;
                // SetPriority is called for every facility except obstacles, whose priority is
                // left as it is.
                if (facility != null && facility.Data != null && facility.Data.Type != FacilityType.Obstacle)
                {
                    facility.SetPriority();
                }
            }
            // The list and the excluded id set are emptied together so that they stay in step.
            selected.Clear();
            StaticObjects.Instance.FacilitySelectedObjectId.Clear();
        }

        /// <summary>
        /// 선택된 시설을 모두 내려놓는다. 하나라도 놓을 수 없으면 모두 선택할 때의 칸과 회전으로 되돌린다.
        /// 옮기거나 돌린 시설은 한 번의 요청(FacilityLandAllAction)으로 서버에 알린다.
        /// </summary>
        public void TryLandAllEdit(bool isClearList)
        {
            List<FacilityEditInfo> selected = StaticObjects.Instance.FacilitySelected;
            // The excluded ids are rebuilt first so that IsAllLandable ignores overlaps among the
            // selected facilities themselves. The result decides for the whole selection at once.
            UpdateExceptObjectId();
            bool isLandable = IsAllLandable();
            List<FacilityLandInfo> landInfos = new List<FacilityLandInfo>();
            List<Facility> landFacilities = new List<Facility>();
            for (int i = 0; i < selected.Count; i++)
            {
                FacilityEditInfo info = selected[i];
                Facility facility = info.Facility;
                // Entries that are no longer floating are skipped.
                if (facility == null || !facility.IsFloating)
                {
                    continue;
                }
                // Facilities not yet owned, or already stored, use their own Land and never join
                // the server request.
                if (!facility.HasOwnerShip || facility.Model.IsStored)
                {
                    facility.Land();
                    continue;
                }
                // If any selected facility cannot be placed, every one returns to its recorded
                // cell and rotation. For example, a facility picked at (4, 7) and dragged to (6,
                // 7) goes back to (4, 7).
                if (!isLandable)
                {
                    facility.floatingCol = info.OriginalCol;
                    facility.floatingRow = info.OriginalRow;
                    facility.IsRotate = info.IsRotate;
                }
                facility.IsFloating = false;
                facility.IsDragging = false;
                facility.IsMoving = false;
                facility.ChangeNormalColor();
                ClearSelectedMarks(facility);
                // The position is rebuilt from the floating cell, whether that cell was kept or
                // reverted.
                facility.transform.position = Coordinate.CalcStructPosition(facility.floatingCol, facility.floatingRow, facility.ColSize, facility.RowSize);
                facility.LandLivestocks();
                // Only real changes are sent. In the revert case above, the floating cell equals
                // the recorded one again and nothing is added. A kept move to (6, 7) sends Col 6
                // and Row 7, with PrevCol and PrevRow taken from the facility's Col and Row.
                if (facility.floatingCol != info.OriginalCol || facility.floatingRow != info.OriginalRow || facility.IsRotate != info.IsRotate)
                {
                    landInfos.Add(new FacilityLandInfo
                    {
                        ObjectId = facility.ObjectId,
                        DataId = facility.DataId,
                        Rotate = facility.IsRotate,
                        Col = facility.floatingCol,
                        Row = facility.floatingRow,
                        PrevCol = facility.Col,
                        PrevRow = facility.Row
                    });
                    // landFacilities grows in step with landInfos, so index i in one matches index
                    // i in the other inside the response handler.
                    landFacilities.Add(facility);
                }
            }
            if (landInfos.Count > 0)
            {
                // The id set is copied because ClearSelectedList, just below, empties the shared
                // set it comes from.
                LandAll(landInfos, landFacilities, new HashSet<string>(StaticObjects.Instance.FacilitySelectedObjectId));
            }
            if (isClearList)
            {
                ClearSelectedList();
            }
        }

        /// <summary>
        /// Runs when the server answers. Each facility's Model is reloaded by the ObjectId at the
        /// same index, then the terrain, fence links and markings are moved to match.
        /// </summary>
        private void LandAll(List<FacilityLandInfo> landInfos, List<Facility> facilities, HashSet<string> exceptObjectId)
        {
            var helper = new ActionHelper<ResponseBase>(new FacilityLandAllAction(User.Instance.Context, landInfos, exceptObjectId) { GameObject = Farm.Instance.gameObject }, false, false);
            helper.StartCoroutine(delegate(ResponseBase response)
            {
                for (int i = 0; i < facilities.Count; i++)
                {
                    facilities[i].Model = User.Instance.Facility[landInfos[i].ObjectId];
                }
                Farm.Instance.Terrain.MoveFacilities(landInfos, facilities);
                for (int i = 0; i < facilities.Count; i++)
                {
                    Facility facility = facilities[i];
                    Fence fence = facility.GetComponent<Fence>();
                    if (fence != null)
                    {
                        fence.UpdateLink(true);
                    }
                    OnMoveFacility(facility);
                }
                SoundManager.Instance.PlaySound("situate_object.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
                return true;
            }, null, false);
        }

        /// <summary>
        /// 선택된 시설이 모두 떠 있는 칸에 놓일 수 있는지. 선택된 시설끼리는 겹침 검사에서 뺀다.
        /// </summary>
        public bool IsAllLandable()
        {
            // Null entries are skipped, and an empty selection counts as landable. The first
            // facility that cannot land at its floating cell ends the check with false.
            List<FacilityEditInfo> selected = StaticObjects.Instance.FacilitySelected;
            for (int i = 0; i < selected.Count; i++)
            {
                Facility facility = selected[i].Facility;
                if (facility == null)
                {
                    continue;
                }
                if (!User.Instance.IsLandable(facility.floatingCol, facility.floatingRow, facility.ColSize, facility.RowSize, facility.ObjectId, StaticObjects.Instance.FacilitySelectedObjectId, facility.Data))
                {
                    return false;
                }
            }
            return true;
        }

        public void UpdateExceptObjectId()
        {
            // The set is rebuilt from scratch each time, so removed entries drop out. Facilities
            // with no ObjectId are left out.
            HashSet<string> exceptObjectId = StaticObjects.Instance.FacilitySelectedObjectId;
            exceptObjectId.Clear();
            foreach (FacilityEditInfo info in StaticObjects.Instance.FacilitySelected)
            {
                if (info.Facility != null && !string.IsNullOrEmpty(info.Facility.ObjectId))
                {
                    exceptObjectId.Add(info.Facility.ObjectId);
                }
            }
        }

        public void UpdateHitPriority()
        {
            foreach (FacilityEditInfo info in StaticObjects.Instance.FacilitySelected)
            {
                if (info.Facility != null)
                {
                    // AddMissingComponent reuses an existing WorldHitPriority or adds one, then
                    // the selected priority is set on it.
                    NGUITools.AddMissingComponent<WorldHitPriority>(info.Facility.gameObject).value = SelectedHitPriority;
                }
            }
        }

        public void UpdateSelectedMarksEdit()
        {
            foreach (FacilityEditInfo info in StaticObjects.Instance.FacilitySelected)
            {
                UpdateSelectedMarks(info.Facility, 0, 0);
            }
        }

        /// <summary>
        /// 선택된 밭의 테두리를 떠 있는 칸(끌고 있는 만큼 더한 칸)으로 옮기고 밭의 방향에 맞춘다.
        /// </summary>
        public void UpdateSelectedMarks(Facility facility, int deltaCol, int deltaRow)
        {
            // Only fields that are in the selected list get a border.
            FacilityEditInfo info = FindSelected(facility);
            if (info == null || facility.Data.Type != FacilityType.Field)
            {
                return;
            }
            // The border is created once per entry and reused on later moves. If the prefab cannot
            // be loaded, no border appears.
            if (info.Border == null)
            {
                GameObject prefab = Assets.Load<GameObject>("facility/Field/field_selected.prefab");
                if (prefab == null)
                {
                    return;
                }
                info.Border = Object.Instantiate(prefab) as GameObject;
            }
            // Example: a 2 by 2 field floating at (3, 5) and dragged by (1, 0) centers at x = 4 +
            // 0.5 = 4.5 and z = 5 + 0.5 = 5.5. Then y is lifted just above the ground plane.
            Vector3 pos = Coordinate.CalcStructPosition(facility.floatingCol + deltaCol, facility.floatingRow + deltaRow, facility.ColSize, facility.RowSize);
            pos.y = 0.03f;
            info.Border.transform.position = pos;
            // The border takes the rotation of the child named field. Without that child, the
            // border keeps the rotation it had.
            Transform field = facility.transform.Find("field");
            if (field != null)
            {
                info.Border.transform.rotation = field.rotation;
            }
        }

        public void ClearSelectedMarks(Facility facility)
        {
            // Only the border is removed; the entry stays in the list.
            FacilityEditInfo info = FindSelected(facility);
            if (info != null)
            {
                DestroyBorder(info);
            }
        }

        /// <summary>
        /// 선택된 장식을 한 번의 요청으로 모두 보관함에 넣는다.
        /// </summary>
        public void StoreAll(GameObject obj)
        {
            List<Facility> facilities = new List<Facility>();
            List<string> objectIds = new List<string>();
            foreach (FacilityEditInfo info in StaticObjects.Instance.FacilitySelected)
            {
                Facility facility = info.Facility;
                // Collects only facilities that allow storing, have an ObjectId and are not stored
                // already. If none qualify, no request is made.
                if (facility != null && facility.CanStoreAll() && !string.IsNullOrEmpty(facility.ObjectId) && !facility.Model.IsStored)
                {
                    facilities.Add(facility);
                    objectIds.Add(facility.ObjectId);
                }
            }
            if (objectIds.Count == 0)
            {
                return;
            }
            var helper = new ActionHelper<ResponseBase>(new FacilityStoreAllAction(User.Instance.Context, objectIds) { GameObject = obj }, false, false);
            helper.StartCoroutine(delegate(ResponseBase response)
            {
                // After the server answers, the selection is cleared. Each stored facility is then
                // unlinked from its fences and removed from the terrain at its Col and Row. It is
                // also passed to RemoveFacilityObject, counted out of the installed deco and DP
                // totals, and destroyed.
                ClearSelectedList();
                FloatingUI.Instance.EditMode.HideNoLand();
                for (int i = 0; i < facilities.Count; i++)
                {
                    Facility facility = facilities[i];
                    Fence fence = facility.GetComponent<Fence>();
                    if (fence != null)
                    {
                        fence.Unlink();
                    }
                    Farm.Instance.Terrain.RemoveFacility(facility.ObjectId, facility.Col, facility.Row);
                    Farm.Instance.RemoveFacilityObject(facility.Model, facility.Data);
                    FarmUI.Instance.bottom.UpdateInstalledDeco(-1, facility.Data.DecoType);
                    FarmUI.Instance.bottom.UpdateDP(-1, facility.GetDP());
                    Object.Destroy(facility.gameObject);
                }
                return true;
            }, null, false);
        }

        private FacilityEditInfo FindSelected(Facility facility)
        {
            // Matches by reference and returns the first entry, or null when the facility is not
            // selected.
            return StaticObjects.Instance.FacilitySelected.Find(x => x.Facility == facility);
        }

        private void DestroyBorder(FacilityEditInfo info)
        {
            if (info.Border != null)
            {
                // The field is cleared so that later calls skip it.
                Object.Destroy(info.Border);
                info.Border = null;
            }
        }
    }
}
