// Stand-in for HOTween's Tweener: one tween of a target's properties; when its delay has passed it sets their end values and calls OnComplete.
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener
    {
        readonly object target;
        readonly TweenParms parms;
        internal readonly float startTime;

        internal Tweener(object target, TweenParms parms)
        {
            this.target = target;
            this.parms = parms;
            startTime = Time.time + parms.delay;
        }

        internal void Complete()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (target == null || (unityTarget is object && unityTarget == null)) return;
            foreach (var prop in parms.props) PlugProperty.Set(target, prop.Key, prop.Value, parms.isRelative);
            if (parms.onComplete != null) parms.onComplete();
        }
    }
}
