/*
 * Landing goes through EditModeMgr for every selected facility, then shows markings again and
 * hides the no-land UI. Ending clears the selection without landing it.
 */
using Melvator.UI.FloatingUI;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 시설과 장식을 옮기고 돌리는 편집 모드. 선택된 시설들은 EditModeMgr 가 한꺼번에 내려놓는다.
    /// </summary>
    public class EditModeLandScape : EditModeBase
    {
        protected override Color MarkingColor
        {
            get { return new Color(255f / 255f, 55f / 255f, 39f / 255f); }
        }

        public override void LandFloating()
        {
            EditModeMgr mgr = Farm.Instance.EditModeMgr;
            // Passing true clears the selection once every entry has landed or been reverted.
            mgr.TryLandAllEdit(true);
            mgr.MarkingObjMgr.AllShowMarkingHideFacility();
            FloatingUI.Instance.EditMode.HideNoLand();
        }

        public override void EndFloating()
        {
            Farm.Instance.EditModeMgr.ClearSelectedList();
            FloatingUI.Instance.EditMode.HideNoLand();
        }
    }
}
