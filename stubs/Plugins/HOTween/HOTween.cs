// Stand-in for HOTween's HOTween: starts tweens; a hidden runner object completes each one in the first frame after its delay.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        static TweenRunner runner;

        public static Tweener To(object target, float duration, string propName, object endVal)
        {
            return To(target, duration, new TweenParms().Prop(propName, endVal));
        }

        public static Tweener To(object target, float duration, string propName, object endVal, bool isRelative, EaseType easeType, float delay)
        {
            TweenParms parms = new TweenParms().Prop(propName, endVal).Ease(easeType).Delay(delay);
            parms.isRelative = isRelative;
            return To(target, duration, parms);
        }

        /// <summary>
        /// The duration and the ease are ignored: the target jumps to its end values once the delay
        /// has passed, where HOTween would move them over the duration along the ease.
        /// </summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("HOTween");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            Tweener tweener = new Tweener(target, parms);
            tweens.Add(tweener);
            return tweener;
        }
    }
}
