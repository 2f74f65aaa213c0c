// Part of the stand-in for the Unity engine: the legacy ellipsoid particle emitter, whose settings are kept; no particles are drawn.
namespace UnityEngine
{
    public class EllipsoidParticleEmitter : Component
    {
        public float minEnergy { get; set; }
    }
}
