using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The construction effect shown over a facility being built; it takes the facility's tint.
    /// </summary>
    public class Architecture : MonoBehaviour
    {
        public void ChangeColor(Color color)
        {
            foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
            {
                if (childRenderer.material != null)
                {
                    childRenderer.material.color = color;
                }
            }
        }
    }
}
