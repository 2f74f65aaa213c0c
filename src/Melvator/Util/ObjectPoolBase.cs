using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// Base of the components that a pool keeps and hands out again (SoundPoolObject).
    /// </summary>
    public class ObjectPoolBase : MonoBehaviour
    {
    }
}
