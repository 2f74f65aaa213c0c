using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 밭과 작물이 같은 재질과 메시를 나눠 쓰게 해서 한 번에 그려지도록 한다. 재질은 작물(또는 밭 텍스처) id 와
    /// 쓰임(UseType)마다 하나씩 만들고 이름을 쓰임의 이름으로 한다. 작물 메시는 자란 단계마다 하나다.
    /// </summary>
    public class FieldBatchedMgr
    {
        private static FieldBatchedMgr _instance;

        public static FieldBatchedMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FieldBatchedMgr();
                }
                return _instance;
            }
        }

        private readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
        private readonly Dictionary<GrowStep, Mesh> meshes = new Dictionary<GrowStep, Mesh>();

        /// <summary>
        /// id 의 텍스처를 입힌 공유 재질로 바꾼다. 처음 쓰는 조합이면 렌더러의 재질을 본떠 만든다.
        /// </summary>
        public bool ChangeMaterial(string id, Renderer renderer, UseType useType)
        {
            if (renderer == null || string.IsNullOrEmpty(id))
            {
                return false;
            }
            string key = string.Format("{0}_{1}", id, useType);
            Material material;
            if (!materials.TryGetValue(key, out material) || material == null)
            {
                Texture texture = Assets.Load<Texture>(string.Format("facility/Field/{0}.png", id));
                if (texture == null)
                {
                    return false;
                }
                material = renderer.sharedMaterial != null ? new Material(renderer.sharedMaterial) : new Material(Shader.Find("Diffuse"));
                material.name = useType.ToString();
                material.mainTexture = texture;
                material.color = Color.white;
                materials[key] = material;
            }
            renderer.sharedMaterial = material;
            return true;
        }

        /// <summary>
        /// 작물 메시를 자란 단계의 것으로 바꾼다.
        /// </summary>
        public bool ChangeMesh(MeshFilter meshFilter, GrowStep step)
        {
            if (meshFilter == null || step <= GrowStep.Empty)
            {
                return false;
            }
            Mesh mesh;
            if (!meshes.TryGetValue(step, out mesh) || mesh == null)
            {
                mesh = Assets.Load<Mesh>(string.Format("facility/Field/Crop_{0}.asset", step));
                if (mesh == null)
                {
                    return false;
                }
                meshes[step] = mesh;
            }
            meshFilter.sharedMesh = mesh;
            return true;
        }
    }
}
