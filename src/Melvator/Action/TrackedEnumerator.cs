/*
 * Wraps another IEnumerator and forwards Current, MoveNext and Reset to it. It sets a terminated
 * flag once the wrapped sequence reports its end and clears that flag on Reset, and it holds a
 * caller-supplied object alongside.
 */
using System.Collections;
using UnityEngine;
using Melvator.Farm;

namespace Melvator.Action
{
    public class TrackedEnumerator : IEnumerator
    {
        IEnumerator baseEnumerator;
        object debugTrace;
        bool terminated = false;

        public TrackedEnumerator(IEnumerator baseEnumerator, object debugTrace)
        {
            this.baseEnumerator = baseEnumerator;
            this.debugTrace = debugTrace;
        }

        public object Current
        {
            get
            {
                return baseEnumerator.Current;
            }
        }

        public bool MoveNext()
        {
            bool result = baseEnumerator.MoveNext();
            if (!result) terminated = true;
            return result;
        }

        public void Reset()
        {
            baseEnumerator.Reset();
            terminated = false;
        }
    }
}
