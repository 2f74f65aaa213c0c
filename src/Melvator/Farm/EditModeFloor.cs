using Melvator.UI.FloatingUI;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 잔디(바닥 장식)를 까는 편집 모드. 한 번에 바닥 하나(FloatingFacility)가 떠 있고, 산 뒤에는
    /// 옆 칸에 다음 바닥을 띄워 계속 깔 수 있다(isContinueLandMode).
    /// </summary>
    public class EditModeFloor : EditModeBase
    {
        public Facility FloatingFacility;
        public bool isContinueLandMode;
        public bool isContinueLandModeWithPurchase;

        /// <summary>
        /// 다음 바닥을 찾는 순서: 오른쪽, 위, 왼쪽, 아래.
        /// </summary>
        private static readonly int[] NextCol = { 1, 0, -1, 0 };
        private static readonly int[] NextRow = { 0, 1, 0, -1 };

        protected override Color MarkingColor
        {
            get { return new Color(62f / 255f, 89f / 255f, 54f / 255f); }
        }

        /// <summary>
        /// 가진 바닥은 떠 있는 칸에 내려놓고, 아직 사지 않은 바닥은 버린다.
        /// </summary>
        public override void LandFloating()
        {
            Facility facility = FloatingFacility;
            if (facility == null)
            {
                return;
            }
            FloatingFacility = null;
            if (facility.HasOwnerShip)
            {
                facility.Land();
            }
            else
            {
                facility.CancelBuy(null);
            }
        }

        public override void EndFloating()
        {
            FloatingFacility = null;
            isContinueLandMode = false;
            isContinueLandModeWithPurchase = false;
            Farm.Instance.EditModeMgr.ClearSelectedList();
            FloatingUI.Instance.EditMode.HideNoLand();
        }

        /// <summary>
        /// 떠 있는 바닥을 그 자리에 내려놓는다. 이어 깔기 중이면 산 뒤에 다음 바닥이 뜬다.
        /// </summary>
        public void ContinueLand()
        {
            if (FloatingFacility != null)
            {
                FloatingFacility.Land();
            }
        }

        public void Clear()
        {
            LandFloating();
            Farm.Instance.EditModeMgr.ClearSelectedList();
        }

        /// <summary>
        /// 상점에서 끌어온 바닥을 손가락 아래에 띄우고 선택한다.
        /// </summary>
        public bool CreateFloatingFloor(out Facility facility, string dataId)
        {
            facility = Farm.Instance.CreateTempFacility(dataId);
            return Float(facility);
        }

        /// <summary>
        /// 방금 깐 바닥 옆의 빈 칸에 같은 바닥을 띄운다. 설치 한도에 닿았거나 빈 칸이 없으면 false.
        /// </summary>
        public bool CreateFloatingFloor(out Facility facility, Facility prev)
        {
            facility = null;
            if (prev == null || User.Instance.IsFacilityLimit(prev.DataId))
            {
                return false;
            }
            for (int i = 0; i < NextCol.Length; i++)
            {
                int col = prev.Col + NextCol[i] * prev.ColSize;
                int row = prev.Row + NextRow[i] * prev.RowSize;
                if (!User.Instance.IsLandable(col, row, prev.ColSize, prev.RowSize, null, prev.Data))
                {
                    continue;
                }
                facility = Farm.Instance.CreateTempFacility(prev.DataId);
                if (facility != null)
                {
                    facility.floatingCol = col;
                    facility.floatingRow = row;
                    facility.IsRotate = prev.IsRotate;
                    facility.transform.position = Coordinate.CalcStructPosition(col, row, facility.ColSize, facility.RowSize);
                }
                return Float(facility);
            }
            return false;
        }

        /// <summary>
        /// 바닥 장식이 제 모양을 불러와 새 오브젝트로 바뀌면, 떠 있던 칸과 선택을 새 오브젝트로 옮긴다.
        /// </summary>
        public void OnReload(Facility item)
        {
            Facility prev = FloatingFacility;
            if (prev == null || item == null)
            {
                return;
            }
            item.floatingCol = prev.floatingCol;
            item.floatingRow = prev.floatingRow;
            item.transform.position = Coordinate.CalcStructPosition(item.floatingCol, item.floatingRow, item.ColSize, item.RowSize);
            FloatingFacility = item;
            foreach (FacilityEditInfo info in Melvator.Util.StaticObjects.Instance.FacilitySelected)
            {
                if (info.Facility == prev)
                {
                    info.Facility = item;
                }
            }
            EditModeMgr mgr = Farm.Instance.EditModeMgr;
            mgr.UpdateSelectedMarksEdit();
            mgr.UpdateExceptObjectId();
            mgr.UpdateHitPriority();
        }

        private bool Float(Facility facility)
        {
            if (facility == null)
            {
                return false;
            }
            FloatingFacility = facility;
            Farm.Instance.EditModeMgr.OnClickFacility(facility);
            return true;
        }
    }
}
