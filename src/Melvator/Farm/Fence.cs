using UnityEngine;

using Melvator.Util;

namespace Melvator.Farm
{
    /// <summary>
    /// 펜스 장식. 옆 칸(왼쪽, 오른쪽, 아래, 위)에 펜스가 있으면 그쪽으로 이어지는 조각(Links)을 켠다.
    /// 놓인 펜스는 StaticObjects.FenceList 에 모인다.
    /// </summary>
    public class Fence : MonoBehaviour
    {
        private static readonly int[] DeltaCol = { -1, 1, 0, 0 };
        private static readonly int[] DeltaRow = { 0, 0, -1, 1 };

        /// <summary>
        /// 왼쪽, 오른쪽, 아래, 위로 이어지는 조각.
        /// </summary>
        public GameObject[] Links = new GameObject[4];

        private Facility facility;
        private bool isLinked;

        public void SetInfo()
        {
            UpdateLink(true);
        }

        /// <summary>
        /// 이웃을 다시 찾아 조각을 켠다. isLanded 가 false 면 끌고 있는 위치를 쓰고, 이웃 펜스는 건드리지 않는다.
        /// </summary>
        public void UpdateLink(bool isLanded)
        {
            if (facility == null)
            {
                facility = GetComponent<Facility>();
            }
            if (!isLinked)
            {
                StaticObjects.Instance.FenceList.Add(this);
                isLinked = true;
            }

            int col = isLanded ? facility.Col : facility.floatingCol;
            int row = isLanded ? facility.Row : facility.floatingRow;
            for (int i = 0; i < Links.Length; i++)
            {
                Fence neighbour = Find(col + DeltaCol[i], row + DeltaRow[i]);
                SetLink(i, neighbour != null);
                if (isLanded && neighbour != null)
                {
                    neighbour.SetLink(i ^ 1, true);
                }
            }
        }

        /// <summary>
        /// 목록에서 빠지고, 이웃 펜스의 이쪽 조각을 끈다.
        /// </summary>
        public void Unlink()
        {
            if (!isLinked)
            {
                return;
            }
            StaticObjects.Instance.FenceList.Remove(this);
            isLinked = false;

            for (int i = 0; i < Links.Length; i++)
            {
                Fence neighbour = Find(facility.Col + DeltaCol[i], facility.Row + DeltaRow[i]);
                if (neighbour != null)
                {
                    neighbour.SetLink(i ^ 1, false);
                }
                SetLink(i, false);
            }
        }

        private Fence Find(int col, int row)
        {
            foreach (Fence fence in StaticObjects.Instance.FenceList)
            {
                if (fence != null && fence != this && fence.facility != null && fence.facility.Col == col && fence.facility.Row == row)
                {
                    return fence;
                }
            }
            return null;
        }

        private void SetLink(int index, bool active)
        {
            if (Links != null && index < Links.Length && Links[index] != null)
            {
                Links[index].SetActive(active);
            }
        }

        private void OnDestroy()
        {
            if (StaticObjects.Instance != null)
            {
                StaticObjects.Instance.FenceList.Remove(this);
            }
        }
    }
}
