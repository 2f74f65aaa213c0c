// Part of the stand-in for the Unity engine: coroutines and what they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        // The coroutines that wait for this one: as in Unity, each goes on as soon as this one ends.
        readonly List<Coroutine> waiters = new List<Coroutine>();
        object waitingFor;
        float resumeAt;
        int steppedFrame = -1;
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; Routine = routine; MethodName = methodName;
            stack.Push(routine);
        }

        internal void Stop() { Done = true; stack.Clear(); }

        // Resumes the routine if what it waits for has come; endOfFrame tells which point of the frame this is.
        internal void Resume(bool endOfFrame, bool waited = false)
        {
            if (Done) return;
            if (!Owner || !Owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (waitingFor is WaitForEndOfFrame != endOfFrame) return;
            if (!endOfFrame && !waited && steppedFrame == Time.frameCount) return;
            if (!Ready()) return;
            Step();
        }

        bool Ready()
        {
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine other: return other.Done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }

        internal void Step()
        {
            steppedFrame = Time.frameCount;
            while (!Done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (Done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Done = true; foreach (var waiter in waiters) waiter.Resume(false, true); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingFor = current;
                if (current is Coroutine other && !other.Done) other.waiters.Add(this);
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }
}
