/*
 * Swaps every renderer under a decoration between shared original, tinted and see-through
 * materials from BatchObjectManager, so that objects with the same material key draw with the same
 * Material instances. Init gathers the renderers, builds one key per batchable renderer into
 * MaterialKeys and applies the original set. Set and SetTranslucence switch to the matching set
 * only when it is not already applied, then write _Color on each renderer's sharedMaterial. Tween
 * drives the inherited tweenColor with HOTween and pushes it through Set every frame. materaltype
 * records the set last applied, and every switch checks it first so that repeated calls return
 * early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Melvator.Data;
using Melvator.UnityUtils;
using Melvator.Types;

namespace Melvator
{
    namespace Farm
    {
        public class BatchedColorObject : ColorObject
        {
            Facility Facility;

            /// <summary>
            /// Public, so it can be filled in the inspector; Init only fills it when it is still
            /// null, taking every child renderer including inactive ones.
            /// </summary>
            public Renderer[] ChildRenderer;

            /// <summary>
            /// Starts as None, so the first SetRenderersOriginalMaterial call does the swap instead
            /// of returning early.
            /// </summary>
            MaterialType materaltype = MaterialType.None;

            FacilityType Facilitytype
            {
                get;set;
            }

            DecoType DecoType
            {
                get; set;
            }

            /// <summary>
            /// Filled by Init in renderer order, one key for each renderer that passes
            /// IsBatchRenderer; the set-switching loops read it in the same order, one entry per
            /// batchable renderer.
            /// </summary>
            public List<string> MaterialKeys = new List<string>();
            
            public void Init(FacilityData data, Facility facility)
            {
                // With null data nothing is set up: no keys are built and the original set is not
                // applied.
                if (data == null)
                    return;

                Facilitytype = data.Type;
                DecoType = data.DecoType;

                this.Facility = facility;

                if (ChildRenderer == null)
                    ChildRenderer = GetComponentsInChildren<Renderer>(true);
                
                for (int i = 0; i < ChildRenderer.Length; i++)
                {
                    if (IsBatchRenderer(ChildRenderer[i]))
                    {
                        MaterialKeys.Add(GetKey(ChildRenderer[i]));
                    }
                }

                // Runs last because it needs Facilitytype (read by the manager) and the keys built
                // just above.
                SetRenderersOriginalMaterial();
            }

            public bool SetRenderersOriginalMaterial()
            {
                const bool IsReuse = true;
                if (materaltype == MaterialType.Original)
                    return true;

                if(ChildRenderer == null)
                {
                    Log.Logger.Instance.LogError("BatchedColorObject", "SetRenderersOriginalMaterial null == ChildRenderer");
                    return false;
                }

                // isReuseObject picks which manager dictionary holds the pack; with no Facility
                // the removable one is used, and RemoveMaterialPackList can destroy that
                // dictionary's materials.
                bool isreuse = Facility != null ? Facility.isReuseObject == IsReuse : false;

                int count = 0;
                int k = 0;
                for (int i = 0; i < ChildRenderer.Length; i++)
                {
                    if (!IsBatchRenderer(ChildRenderer[i]))
                        continue;

                    // Returning here leaves materaltype unchanged, so a later call tries the whole
                    // swap again.
                    if (MaterialKeys.Count <= k)
                        return false;

                    string key = MaterialKeys[k++];
                    if (string.IsNullOrEmpty(key))
                        continue;

                    BatchedObjectOption option = ChildRenderer[i].gameObject.GetComponent<BatchedObjectOption>();

                    // Only swaps the manager accepts are counted; it refuses facility types that
                    // are not dynamic-batch types and keys whose pack could not be built.
                    if (BatchObjectManager.Instance.SetSharedMaterial(key, ChildRenderer[i], Facilitytype,
                        MaterialType.Original, isreuse, option))
                    {
                        count++;
                    }
                }

                //Material Key 가 사용되지 않는 근본적인 이유
                if(count != MaterialKeys.Count)
                {
                    Debug.LogWarning(string.Format("[Different Key Count] DataId{0}", Facility != null ? Facility.DataId : null));
                }

                // The set is marked Original even when some renderers were not swapped, so the
                // next call returns at the early check.
                materaltype = MaterialType.Original;
                return true;
            }

            /// <summary>
            /// Same walk as SetRenderersOriginalMaterial but for Color or Translucence; here count
            /// grows for every non-empty key before the manager is called, so a refused swap does
            /// not trigger the warning.
            /// </summary>
            bool SetRenderersColorlMaterial(MaterialType type)
            {
                const bool IsReuse = true;
                if (materaltype == type)
                    return true;

                if (ChildRenderer == null)
                    return false;

                int count = 0;
                bool isreuse = Facility != null ? Facility.isReuseObject == IsReuse : false;
                int k = 0;
                for (int i = 0; i < ChildRenderer.Length; i++)
                {
                    if (!IsBatchRenderer(ChildRenderer[i]))
                        continue;

                    if (MaterialKeys.Count <= k)
                        return false;

                    string key = MaterialKeys[k++];
                    if (string.IsNullOrEmpty(key))
                        continue;
                    count++;
                    BatchedObjectOption option = ChildRenderer[i].gameObject.GetComponent<BatchedObjectOption>();
                    BatchObjectManager.Instance.SetSharedMaterial(key, ChildRenderer[i], Facilitytype,
                        type, isreuse, option);
                }

                //Material Key 가 사용되지 않는 근본적인 이유
                if (count != MaterialKeys.Count)
                {
                    Debug.LogWarning(string.Format("[Different Key Count] DataId{0}", Facility != null ? Facility.DataId : null));
                }
                
                // Marked even when the manager refused the swap, so later Set or SetTranslucence
                // calls skip the switch for this type.
                materaltype = type;
                return true;
            }

            /// <summary>
            /// After a successful swap the sharedMaterial is the pack's Color material, which every
            /// object with the same key also uses, so the tint shows on all of them; renderers that
            /// were never swapped get _Color written on their own sharedMaterial.
            /// </summary>
            public override void Set(Color color)
            {
                if (materaltype != MaterialType.Color)
                {
                    SetRenderersColorlMaterial(MaterialType.Color);
                }

                if (ChildRenderer == null)
                    return;

                for (int i = 0; i < ChildRenderer.Length; i++)
                {
                    if (null == ChildRenderer[i] || null == ChildRenderer[i].sharedMaterial)
                        continue;

                    ChildRenderer[i].sharedMaterial.SetColor("_Color", color);
                }
            }

            /// <summary>
            /// Same as Set but with the pack's Translucence material, whose shader the manager sets
            /// to the cached Melvator/Transparent.
            /// </summary>
            public void SetTranslucence(Color color)
            {
                if (materaltype != MaterialType.Translucence)
                {
                    SetRenderersColorlMaterial(MaterialType.Translucence);
                }

                if (ChildRenderer == null)
                    return;

                for (int i = 0; i < ChildRenderer.Length; i++)
                {
                    if (null == ChildRenderer[i] || null == ChildRenderer[i].sharedMaterial)
                        continue;

                    ChildRenderer[i].sharedMaterial.SetColor("_Color", color);
                }
            }

            public override IEnumerator Tween(Color color)
            {
                if (ChildRenderer == null)
                    yield break;

                // Two linear tweens on tweenColor: 0.2 s to the given color, then, starting after
                // a 0.2 s delay, 0.6 s back to white, so the flash ends 0.8 s after the start.
                HOTween.To(this, 0.2f, "tweenColor", color, false, EaseType.Linear, 0f);
                HOTween.To(this, 0.6f, "tweenColor", Color.white, false, EaseType.Linear, 0.2f);

                float dt = FloatConstants.Zero;
                // Keeps calling Set each frame until the summed frame time reaches
                // FloatConstants.One, so tweenColor is written while the tweens run.
                while (dt < FloatConstants.One)
                {
                    dt += Time.deltaTime;
                    Set(tweenColor);
                    yield return null;
                }

                if (Facility != null)
                {
                    // Handed back to the Facility once the loop ends.
                    Facility.ChangeNormalColor();
                }
            }

            /// <summary>
            /// A renderer is batchable only if it exists, has a shared material with a main
            /// texture, and its game object carries no TextureLoop.
            /// </summary>
            public bool IsBatchRenderer(Renderer renderer)
            {
                if (renderer == null
                    || renderer.sharedMaterial == null
                    || renderer.sharedMaterial.mainTexture == null
                    || renderer.gameObject.GetComponent<TextureLoop>() != null)
                    return false;

                return true;
            }

            /// <summary>
            /// The key decides which renderers share one pack: two renderers with equal keys and
            /// the same reuse flag end up on the same Material objects.
            /// </summary>
            private string GetKey(Renderer renderer)
            {
                if (renderer == null)
                    return null;
                
                //디스크/기린 아트에서는 오브젝트 이름이 전부 Body6_Mesh
                //메모리를 아끼기 위해서 을 해주고 텍스쳐 이름을 넣어준다.
                //이렇게 해도 재배지,과일나무의 경우 다른 텍스쳐를 사용하지만 같은 배치가 될 수 있다.
                //하지만 텍스쳐의 차이는 미세하기 때문에 같은 텍스쳐 이름을 사용하는 경우가 발생한다.
                //일단은 텍스쳐 이름+Shader name으로 처리를 한다.
                
                if (Facilitytype == FacilityType.FruitBush
                    || Facilitytype == FacilityType.FruitTree
                    || Facilitytype == FacilityType.Obstacle
                    || (Facilitytype == FacilityType.Deco && DecoType == DecoType.Fence))
                    return string.Format("{0}{1}", renderer.sharedMaterial.mainTexture.name, renderer.sharedMaterial.shader.name);

                // Default key joins object name, texture name and renderer name; for an object
                // "Well" whose renderer "Roof" uses texture "wood", the key is "WellwoodRoof", so
                // only copies of that same object share a pack.
                return string.Format("{0}{1}{2}", gameObject.name, renderer.sharedMaterial.mainTexture.name, renderer.name);
            }
        }
    }
}
