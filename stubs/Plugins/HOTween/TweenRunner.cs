// Part of the HOTween stand-in: the hidden object whose Update completes the tweens whose delay has passed, in the order they were made.
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (Tweener tweener in HOTween.tweens.ToArray())
            {
                if (Time.time < tweener.startTime) continue;
                HOTween.tweens.Remove(tweener);
                tweener.Complete();
            }
        }
    }
}
