// Part of the stand-in for the Unity engine: renderers and meshes. Nothing is drawn; their state is kept.
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = false; } }

        // Reading material gives this renderer its own copies, as Unity does.
        public Material material { get { return materials.Length > 0 ? shared[0] : null; } set { sharedMaterial = value; instanced = true; } }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (var i = 0; i < shared.Length; i++) if (shared[i]) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool instanced;

        public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
        // Reading mesh gives this filter its own copy, as Unity does.
        public Mesh mesh
        {
            get
            {
                if (!instanced) { shared = shared ? (Mesh)Instantiate(shared) : new Mesh(); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
    }
}
