/*
 * Shows a ring of floating buttons above the selected buildings in edit mode. Show reads the
 * shared selection, places the ring above the first selected building's grid, spaces the buttons
 * and sizes their backgrounds by its footprint, and dims the buttons that cannot be used. While
 * the ring is open, the edit mode's other buttons and sub-mode UI are turned off; OnLand and
 * OnStore turn them back on. Handlers act on the first selected building, or on the whole
 * selection when rotating or storing several.
 */
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    public class FloatingEditMode : FloatingUIBase
    {
        public GameObject BtnParent;
        public GameObject BtnLining;
        public GameObject BtnRotate;
        public GameObject BtnLand;
        public GameObject BtnStore;
        public GameObject BtnCancel;
        public Transform BtnLiningTransform;
        public Transform BtnRotateTransform;
        public Transform BtnLandTransform;
        public Transform BtnStoreTransform;
        public Transform BtnCancelTransform;
        public List<UIWidget> Bg;
        /// <summary>
        /// Model rotation turns the single selected building; position rotation moves a selection
        /// of several. Both are set in Show and OnSelectLine and read by OnRotate.
        /// </summary>
        private bool isRotateModel;
        private bool isRotatePos;
        /// <summary>
        /// Button distance from the centre and background width; the Large values are used for the
        /// footprints Show treats as large.
        /// </summary>
        public float PosNormal;
        public float PosLarge;
        public int WidthNormal;
        public int WidthLarge;

        /// <summary>
        /// Does nothing when the selection is empty; the layout uses the first selected building's
        /// size and rotation.
        /// </summary>
        public override void Show(GameObject obj)
        {
            List<FacilityEditInfo> selectedFacilityInfos = StaticObjects.Instance.FacilitySelected;
            if (selectedFacilityInfos.Count <= 0)
            {
                return;
            }

            Facility selectedFacility = selectedFacilityInfos[0].Facility;

            int col = selectedFacility.Data.ColSize;
            int row = selectedFacility.Data.RowSize;

            _posOffset.x = 0;
            _posOffset.y = 0;

            base.ShowByTopGrid(obj, col,row, selectedFacility.IsRotate);

            bool isDecoFence = selectedFacility.Data.Type == FacilityType.Deco;
            // Model rotation needs exactly one selected building that is not a fence Deco and
            // whose RotateLevel is above 0 and not above the user's level. For example,
            // RotateLevel 5 at user level 4 gives no rotation, and RotateLevel 0 never allows it.
            isRotateModel = selectedFacilityInfos.Count == 1 && (!isDecoFence || (isDecoFence && selectedFacility.Data.DecoType != DecoType.Fence)) && (selectedFacility.Data.RotateLevel > 0 && !(selectedFacility.Data.RotateLevel > User.Instance.Info.Level));
            isRotatePos = selectedFacilityInfos.Count > 1;

            int minSize = Mathf.Min(col, row);
            int maxSize = Mathf.Max(col, row);
            // Large when rotated with one side 1 and the other longer, or when square and bigger
            // than 1x1. For example, a rotated 1x3 or a 2x2 is large, while an unrotated 1x3, a
            // 2x3 or a 1x1 is normal.
            bool isLarge = (selectedFacility.IsRotate && minSize == 1 && maxSize > 1) || (minSize > 1 && maxSize > 1 && minSize == maxSize);
            float scale = isLarge ? PosLarge : PosNormal;
            int width = isLarge ? WidthLarge : WidthNormal;

            // Align and cancel share the spot below, rotate sits above, land to the right and
            // store to the left, all at the same distance from the centre.
            BtnLiningTransform.localPosition = new Vector3(0, -scale, 0);
            BtnCancelTransform.localPosition = new Vector3(0, -scale, 0);
            BtnRotateTransform.localPosition = new Vector3(0, scale, 0);
            BtnLandTransform.localPosition = new Vector3(scale, 0, 0);
            BtnStoreTransform.localPosition = new Vector3(-scale, 0, 0);
            for (int i = 0; i < Bg.Count; i++)
            {
                Bg[i].keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                Bg[i].width = width;
            }

            // Storing needs the building's own CanStore, a non-empty ObjectId registered in the
            // terrain's facilities, and a model that is not already stored.
            bool canStore = selectedFacility.CanStore() && !string.IsNullOrEmpty(selectedFacility.ObjectId) && Farm.Farm.Instance.Terrain.Facilities.ContainsKey(selectedFacility.ObjectId) && !selectedFacility.Model.IsStored;

            Farm.Farm.Instance.EditModeMgr.SetBtnUIs(false);
            if (FarmUI.Instance.EditSubModeUI != null)
            {
                FarmUI.Instance.EditSubModeUI.Activate(false);
            }

            Activate(BtnLand, true);
            Activate(BtnLining, selectedFacility.IsLining());
            Activate(BtnStore, canStore);
            Activate(BtnRotate, isRotatePos || isRotateModel);

            // Runs after the Activate calls, so SetActive decides which of align and cancel is
            // visible. In floor mode cancel is shown and is usable only when storing is not.
            if (Farm.Farm.Instance.EditModeMgr.CurModeState.Equals(EditModeState.Floor))
            {
                BtnLining.SetActive(false);
                BtnCancel.SetActive(true);

                Activate(BtnCancel, !canStore);
            }
            else
            {
                BtnLining.SetActive(true);
                BtnCancel.SetActive(false);
            }

            FarmUI.Instance.bottom.SlideDown();
        }

        public void MoveFloating(Facility facility)
        {
            // Keeps the ring above the building as it moves, using that building's own size and
            // rotation.
            base.ShowByTopGrid(facility.gameObject, facility.ColSize, facility.RowSize, facility.IsRotate);
        }

        public override void OnHide()
        {
            _isActive = false;
        }

        /// <summary>
        /// Closing through Hide also lands the building; HideNoLand closes without landing and
        /// forgets the target object.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            OnLand();
        }

        public void HideNoLand()
        {
            base.Hide();
            
            _currentObject = null;
        }

        /// <summary>
        /// An unusable button stays visible but stops taking clicks and is drawn at half alpha; a
        /// null object is ignored.
        /// </summary>
        public void Activate(GameObject obj, bool flag)
        {
            if (obj == null)
                return;

            UIButton btn = obj.GetComponent<UIButton>();
            if (btn != null)
                btn.enabled = flag;

            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null)
                sprite.alpha = flag ? 1f : 0.5f;
        }

        /// <summary>
        /// Ignored when the selection is empty or the first building is being dragged. Afterwards
        /// rotation is always enabled: by position for several buildings and by model for one.
        /// </summary>
        public void OnSelectLine()
        {
            List<FacilityEditInfo> tmpSelelctedFacilityInfos = StaticObjects.Instance.FacilitySelected;

            if (tmpSelelctedFacilityInfos.Count <= 0 || tmpSelelctedFacilityInfos[0].Facility.IsDragging)
                return;

            tmpSelelctedFacilityInfos[0].Facility.SelectLine();
            Activate(BtnLining, tmpSelelctedFacilityInfos[0].Facility.IsLining());

            this.isRotatePos = StaticObjects.Instance.FacilitySelected.Count > 1;
            this.isRotateModel = !isRotatePos;

            Activate(BtnRotate, true);
        }

        /// <summary>
        /// A single building is rotated and its selection border takes the rotation of the
        /// building's field child so the outline matches. A selection of several rotates positions
        /// through the first building. The align button's state is refreshed afterwards.
        /// </summary>
        public void OnRotate()
        {
            List<FacilityEditInfo> tmpSelelctedFacilityInfos = StaticObjects.Instance.FacilitySelected;

            if (tmpSelelctedFacilityInfos.Count <= 0)
                return;

            if (isRotateModel && tmpSelelctedFacilityInfos.Count == 1)
            {
                Facility facility = tmpSelelctedFacilityInfos[0].Facility;
                facility.Rotate();

                if (tmpSelelctedFacilityInfos[0].Border != null)
                    tmpSelelctedFacilityInfos[0].Border.transform.localRotation = facility.transform.Find("field").localRotation;
            }
            else if (isRotatePos && tmpSelelctedFacilityInfos.Count > 1)
            {
                tmpSelelctedFacilityInfos[0].Facility.RotatePositionAll();
            }

            Activate(BtnLining, tmpSelelctedFacilityInfos[0].Facility.IsLining());
        }

        /// <summary>
        /// Turns the edit buttons back on first. In landscape mode a null selection is replaced
        /// with an empty list, and a valid, non-dragging selection is landed. In floor mode nothing
        /// more happens while the building is being bought; an open ring over a building that is
        /// not moving continues placing, and otherwise the floating building is landed and floating
        /// ends.
        /// </summary>
        public void OnLand()
        {
            Farm.Farm.Instance.EditModeMgr.SetBtnUIs(true);
            if (FarmUI.Instance.EditSubModeUI != null)
            {
                FarmUI.Instance.EditSubModeUI.Activate(true);
            }

            if (Farm.Farm.Instance.EditModeMgr.CurModeState == EditModeState.LandScape)
            {
                List<FacilityEditInfo> tmpSelelctedFacilityInfos = StaticObjects.Instance.FacilitySelected;

                if (tmpSelelctedFacilityInfos == null)
                {
                    StaticObjects.Instance.FacilitySelected = new List<FacilityEditInfo>();
                    return;
                }

                if (tmpSelelctedFacilityInfos.Count <= 0 || tmpSelelctedFacilityInfos[0].Facility == null || tmpSelelctedFacilityInfos[0].Facility.IsDragging ||
                    Farm.Farm.Instance.EditModeMgr.LandScapeMode == null)
                {
                    return;
                }

                Farm.Farm.Instance.EditModeMgr.LandScapeMode.LandFloating();
            }
            else if (Farm.Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor)
            {
                if (Farm.Farm.Instance.EditModeMgr.FloorMode == null)
                {
                    return;
                }

                Facility floatingFacility = Farm.Farm.Instance.EditModeMgr.FloorMode.FloatingFacility;
                if (floatingFacility != null && floatingFacility.isTryingBuy == true)
                {
                    return;
                }

                if (_isActive && floatingFacility != null && floatingFacility.IsMoving == false)
                {
                    Farm.Farm.Instance.EditModeMgr.FloorMode.ContinueLand();
                }
                else
                {
                    Farm.Farm.Instance.EditModeMgr.FloorMode.LandFloating();
                    Farm.Farm.Instance.EditModeMgr.FloorMode.EndFloating();
                }
            }
        }

        /// <summary>
        /// Stores the whole selection when the first building allows CanStoreAll, and otherwise
        /// only that building, then turns the edit buttons back on.
        /// </summary>
        public void OnStore()
        {
            List<FacilityEditInfo> tmpSelelctedFacilityInfos = StaticObjects.Instance.FacilitySelected;

            if (tmpSelelctedFacilityInfos.Count <= 0 || tmpSelelctedFacilityInfos[0].Facility.IsDragging)
                return;

            if (tmpSelelctedFacilityInfos[0].Facility.CanStoreAll())
            {
                Farm.Farm.Instance.EditModeMgr.StoreAll(tmpSelelctedFacilityInfos[0].Facility.gameObject);
            }
            else
            {
                tmpSelelctedFacilityInfos[0].Facility.Store();
            }

            Farm.Farm.Instance.EditModeMgr.SetBtnUIs(true);
            if (FarmUI.Instance.EditSubModeUI != null)
            {
                FarmUI.Instance.EditSubModeUI.Activate(true);
            }
        }

        /// <summary>
        /// Lands the floor mode's floating building and ends floating, the same steps OnLand takes
        /// in floor mode when it does not continue placing.
        /// </summary>
        public void OnCancel()
        {
            Farm.Farm.Instance.EditModeMgr.FloorMode.LandFloating();
            Farm.Farm.Instance.EditModeMgr.FloorMode.EndFloating();
        }
    }
}
