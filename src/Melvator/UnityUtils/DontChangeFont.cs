/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;

namespace Melvator.UnityUtils
{
    public class DontChangeFont : MonoBehaviour
    { }
}
