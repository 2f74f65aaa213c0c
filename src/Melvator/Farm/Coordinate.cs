using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The farm grid in the world: cell (col, row) lies on the ground plane (y = 0) at
    /// (col, 0, row) times CellSize, cell (0, 0) at the origin, as TilePath reads it back.
    /// </summary>
    public static class Coordinate
    {
        public const float CellSize = 1f;

        /// <summary>
        /// The center of a structure of colSize by rowSize cells whose corner cell is (col, row).
        /// </summary>
        public static Vector3 CalcStructPosition(int col, int row, int colSize, int rowSize)
        {
            float x = (col + (colSize - 1) * 0.5f) * CellSize;
            float z = (row + (rowSize - 1) * 0.5f) * CellSize;
            return new Vector3(x, 0f, z);
        }

        public static void WorldToIndex(Vector3 position, out int col, out int row)
        {
            col = Mathf.RoundToInt(position.x / CellSize);
            row = Mathf.RoundToInt(position.z / CellSize);
        }

        public static void GetIndexByWorldPoint(Vector3 position, out int col, out int row)
        {
            WorldToIndex(position, out col, out row);
        }

        public static void GetIndexByXZIntersect(Vector3 xzIntersect, out int col, out int row)
        {
            WorldToIndex(xzIntersect, out col, out row);
        }

        /// <summary>
        /// Where the ray of the main camera through a screen point meets the ground plane.
        /// </summary>
        public static Vector3 GetXZIntersectByScreenPoint(Vector3 screenPoint)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPoint);
            return ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
        }

        public static void GetIndexByScreenPoint(Vector3 screenPoint, out int col, out int row)
        {
            GetIndexByXZIntersect(GetXZIntersectByScreenPoint(screenPoint), out col, out row);
        }

        public static void ScreenToIndex(Vector3 screenPoint, out int col, out int row)
        {
            GetIndexByScreenPoint(screenPoint, out col, out row);
        }

        /// <summary>
        /// Steps between two cells when a step may go to any of the eight neighbours.
        /// </summary>
        public static int IndexDistance(int col1, int row1, int col2, int row2)
        {
            return Mathf.Max(Mathf.Abs(col1 - col2), Mathf.Abs(row1 - row2));
        }
    }
}
