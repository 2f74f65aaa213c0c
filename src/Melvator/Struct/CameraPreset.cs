using UnityEngine;

namespace Melvator.Struct {
    /// <summary>
    /// Camera target for a screenshot, holding a zoom value and a world position together as a
    /// value type.
    /// </summary>
    public struct CameraPreset {
        public float Zoom;
        public Vector3 Pos;

        public CameraPreset(float zoom, Vector3 pos) {
            this.Zoom = zoom;
            this.Pos = pos;
        }
    }
}
