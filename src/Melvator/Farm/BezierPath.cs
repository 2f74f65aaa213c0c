using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// A path of cubic Bezier segments placed in the scene. Segment i runs from points[3i] to
    /// points[3i+3] with points[3i+1] and points[3i+2] as its handles, so segments share their
    /// ends. t counts segments: 1.5 is the middle of the second one; it stops at both ends.
    /// </summary>
    public class BezierPath : MonoBehaviour
    {
        /// <summary>
        /// World positions: 3 per segment and the last end.
        /// </summary>
        public Vector3[] points;

        public Vector3 GetPositionByT(float t)
        {
            int count = points == null || points.Length < 4 ? 0 : (points.Length - 1) / 3;
            if (count == 0)
            {
                return points != null && points.Length > 0 ? points[0] : transform.position;
            }

            t = Mathf.Clamp(t, 0f, count);
            int segment = Mathf.Min((int)t, count - 1);
            float u = t - segment;
            float v = 1f - u;
            int i = segment * 3;
            return points[i] * (v * v * v) + points[i + 1] * (3f * v * v * u)
                + points[i + 2] * (3f * v * u * u) + points[i + 3] * (u * u * u);
        }
    }
}
