/*
 * Set calls FindRenderers on first use. FindRenderers caches every child renderer, inactive ones
 * included, and the shader of each material, by the same renderer and material indices that Set
 * walks later. Tween runs as a coroutine: it schedules two HOTween tweens on tweenColor, then
 * pushes the current value through Set each frame until 0.8 seconds pass.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// Tints every renderer under a farm object: Set writes the color on their materials (a color
    /// with alpha below one swaps in the transparent shader, full alpha brings the original shaders
    /// back), Tween flashes to a color and back to white.
    /// </summary>
    public class ColorObject : MonoBehaviour
    {
        public static readonly Color NotLandableColor = new Color(1f, 0.3f, 0.3f, 1f);
        public static readonly Color PressColor = new Color(0.6f, 0.6f, 0.6f, 1f);

        private static Shader transparentShader;

        /// <summary>
        /// Driven by HOTween in Tween.
        /// </summary>
        public Color tweenColor = Color.white;

        private Renderer[] renderers;
        private Shader[][] originalShaders;

        public static void LoadShaders()
        {
            // Until this runs, transparentShader stays null, and Set keeps the original shaders
            // even for colors below full alpha.
            transparentShader = Shader.Find("Melvator/Transparent");
        }

        public void FindRenderers()
        {
            renderers = GetComponentsInChildren<Renderer>(true);
            originalShaders = new Shader[renderers.Length][];
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderer.materials gives this renderer its own material instances, so tinting
                // never touches the shared material assets.
                Material[] materials = renderers[i].materials;
                originalShaders[i] = new Shader[materials.Length];
                for (int j = 0; j < materials.Length; j++)
                {
                    originalShaders[i][j] = materials[j] != null ? materials[j].shader : null;
                }
            }
        }

        public virtual void Set(Color color)
        {
            if (renderers == null)
            {
                FindRenderers();
            }

            // If LoadShaders found no shader, translucent stays false. The alpha is still written,
            // but the shader stays opaque.
            bool translucent = color.a < 1f && transparentShader != null;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] == null)
                {
                    continue;
                }

                Material[] materials = renderers[i].materials;
                for (int j = 0; j < materials.Length; j++)
                {
                    if (materials[j] == null)
                    {
                        continue;
                    }

                    // With full alpha, each material gets back the shader recorded in
                    // FindRenderers. A null record leaves the current shader as it is.
                    Shader shader = translucent ? transparentShader : originalShaders[i][j];
                    if (shader != null)
                    {
                        materials[j].shader = shader;
                    }
                    materials[j].color = color;
                }
            }
        }

        public virtual IEnumerator Tween(Color color)
        {
            // The second tween waits 0.2 seconds. So tweenColor reaches color over 0.2 seconds and
            // goes back to white over the next 0.6, 0.8 in all.
            HOTween.To(this, 0.2f, "tweenColor", color, false, EaseType.Linear, 0f);
            HOTween.To(this, 0.6f, "tweenColor", Color.white, false, EaseType.Linear, 0.2f);

            float dt = 0f;
            while (dt < 0.8f)
            {
                dt += Time.deltaTime;
                Set(tweenColor);
                yield return null;
            }
            // The loop can stop before the tween's last step, so white is set once more at the
            // end.
            Set(Color.white);
        }
    }
}
