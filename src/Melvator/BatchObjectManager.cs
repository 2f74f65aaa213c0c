/*
 * Lazily created singleton that caches, per material key, three Material copies (original, color,
 * translucent) made from the first renderer that asks, and assigns them as sharedMaterial so that
 * renderers with the same key share instances. Packs are held in two dictionaries chosen by the
 * caller's reuse flag: one that stays for the life of the manager and one that
 * RemoveMaterialPackList destroys and empties. SetSharedMaterial is the entry point; it refuses
 * the work when shared materials are switched off or the facility type is not batchable, and the
 * caller then keeps its own material.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Log;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.Data;
using Melvator.Types;
using Melvator.Farm;

namespace Melvator
{
    namespace UnityUtils
    {
        public class BatchObjectManager
        {
            /// <summary>
            /// Packs for reuse objects; nothing in this class removes them.
            /// </summary>
            Dictionary<string, MaterialPackForShared> MaterialPackListForShared = new Dictionary<string, MaterialPackForShared>();

            /// <summary>
            /// Packs for objects not flagged for reuse; emptied by RemoveMaterialPackList.
            /// </summary>
            Dictionary<string, MaterialPackForShared> RemovableMaterialPackListForShared = new Dictionary<string, MaterialPackForShared>();

            #region Singleton object
            //싱글톤 객체
            static BatchObjectManager _instance = null;
            /// <summary>
            /// Created on first access and kept for the rest of the process; it is a plain object,
            /// not a MonoBehaviour, so scene loads do not destroy it.
            /// </summary>
            public static BatchObjectManager Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = new BatchObjectManager();
                    }
                    return _instance;
                }
            }
            #endregion

            //이것을 통해서 Dynamic batch를 확인한다.
            public bool IsDynamicBatchType(FacilityType type)
            {
                // With the global option off, no facility type batches and every SetSharedMaterial
                // call returns false.
                if (!SystemOption.IsUseSharedMaterial)
                    return false;

                if (type == FacilityType.Deco || type == FacilityType.Obstacle
                    || type == FacilityType.FruitTree
                    || type == FacilityType.FruitBush
                    || type == FacilityType.Livestock)
                    return true;

                return false;
            }

            MaterialPackForShared GetMaterialPack(string objectname, Renderer objrenderer, FacilityType type, bool isReuseObject, BatchedObjectOption option = null)
            {
                if(objrenderer == null || string.IsNullOrEmpty(objectname))
                {
                    Log.Logger.Instance.LogError("BatchObjectManager", "material is null");
                    return null;
                }

                Dictionary<string, MaterialPackForShared> materiallist = isReuseObject ? MaterialPackListForShared : RemovableMaterialPackListForShared;
                if (materiallist == null)
                    return null;

                MaterialPackForShared pack = null;
                // The copies are made from the first renderer that asks for this key; later
                // renderers with the same key get this pack even if their own material differs.
                if (!materiallist.TryGetValue(objectname, out pack))
                {
                    pack = new MaterialPackForShared();
                    pack.Original = new Material(objrenderer.sharedMaterial);
                    pack.Original.name = "Origin";
                    pack.Color = new Material(objrenderer.sharedMaterial);
                    pack.Color.name = "Color";

                    pack.Translucence = new Material(objrenderer.sharedMaterial);
                    pack.Translucence.name = "Translucence";

                    //원본(BatchedColorObject)에 옵션을 넣어주어서 원본에 해당하는 쉐이더를 적용하지 않도록 한다.
                    bool notuseshader = false;
                    if (option != null)
                        notuseshader = option.OriginUseMelvatorShader;

                    if(!notuseshader)
                    {
                        // Maps an Unlit shader name to its Melvator counterpart, for example
                        // "Unlit/Texture" becomes "Melvator/Texture", which must be present in
                        // ShaderCache.
                        string shadername = objrenderer.sharedMaterial.shader.name.Replace("Unlit", "Melvator");

                        if (StaticObjects.Instance.ShaderCache == null
                           || !StaticObjects.Instance.ShaderCache.ContainsKey(shadername))
                        {
                            MonoBehaviour.Destroy(pack.Original);
                            MonoBehaviour.Destroy(pack.Color);
                            MonoBehaviour.Destroy(pack.Translucence);
                            return null;
                        }

                        pack.Color.shader = StaticObjects.Instance.ShaderCache[shadername];
                    }
                    
                    // The translucent copy gets the cached Melvator/Transparent shader whatever
                    // the option says.
                    pack.Translucence.shader = StaticObjects.Instance.ShaderCache["Melvator/Transparent"];

                    // Stored only after its shaders are set, so a failed lookup leaves no pack
                    // for this key.
                    materiallist.Add(objectname, pack);
                }

                return pack;

            }

            /// <summary>
            /// Returns false and leaves the renderer untouched when the type is not batchable or no
            /// pack is returned; any materialType other than Color or Translucence, None included,
            /// assigns the Original copy.
            /// </summary>
            public bool SetSharedMaterial(string objectname, Renderer objrenderer, FacilityType type, MaterialType materialType, bool isReuseObject, BatchedObjectOption option = null)
            {
                if (!IsDynamicBatchType(type))
                    return false;

                MaterialPackForShared pack = GetMaterialPack(objectname, objrenderer, type, isReuseObject, option);
                if (pack == null)
                {
                    return false;
                }

                if (materialType == MaterialType.Color)
                {
                    objrenderer.sharedMaterial = pack.Color;
                }
                else if(materialType == MaterialType.Translucence)
                {
                    objrenderer.sharedMaterial = pack.Translucence;
                }
                else
                {
                    objrenderer.sharedMaterial = pack.Original;
                }

                return true;
            }

            /// <summary>
            /// 시간이 많이 걸리기 때문에 경우에 따라 고사양폰에서 
            /// 한번씩 호출 해 주어도 됌
            /// 
            /// </summary>
            public void RemoveMaterialPackList()
            {
                // Each removable pack's three materials are destroyed; renderers still holding
                // them keep destroyed materials until they are assigned again, and the next
                // request with the reuse flag off builds a fresh pack.
                if(RemovableMaterialPackListForShared == null)
                {
                    return;
                }

                foreach (KeyValuePair<string, MaterialPackForShared> pack in RemovableMaterialPackListForShared)
                {
                    MaterialPackForShared value = pack.Value;
                    if (value == null)
                        continue;

                    if (value.Original != null)
                        MonoBehaviour.Destroy(value.Original);

                    if (value.Color != null)
                        MonoBehaviour.Destroy(value.Color);

                    if (value.Translucence != null)
                        MonoBehaviour.Destroy(value.Translucence);

                    // The fields are cleared as well, so any other reference to the same pack
                    // object sees null instead of destroyed materials.
                    value.Original = null;
                    value.Color = null;
                    value.Translucence = null;
                }

                RemovableMaterialPackListForShared.Clear();
            }
        }
    }
}
