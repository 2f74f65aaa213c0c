/*
 * Marks a no-drop spot in a pen: a position is blocked when its 3D distance to this tile is under
 * Distance.
 */
using UnityEngine;

namespace Melvator
{
    namespace Farm
    {
        public class CageObstalceTile : MonoBehaviour
        {
            public const float Distance = 0.5f;

            public bool CheckInObstacle(Vector3 pos)
            {
                if (Vector3.Distance(transform.position, pos) < Distance)
                    return true;

                return false;
            }
        }
    }
}
