// Part of the stand-in for the Unity engine: the object registry and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly HashSet<GameObject> keptOnLoad = new HashSet<GameObject>();
        internal static string pendingScene;
        static readonly List<Action> nextFrame = new List<Action>();

        // ---- registry ----
        public static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        public static void RemoveRoot(GameObject go) { roots.Remove(go); }
        public static IEnumerable<GameObject> Roots() { return roots.Where(r => r).ToList(); }
        public static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }
        public static IEnumerable<GameObject> AllGameObjects() { return Roots().SelectMany(Tree).ToList(); }

        public static IEnumerable<Object> FindLive(Type type)
        {
            if (type == typeof(GameObject)) return AllGameObjects().Where(g => g.activeInHierarchy).Cast<Object>();
            return components.Where(c => c && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).Cast<Object>().ToList();
        }

        public static Component AddComponentTo(GameObject go, Type type, bool wake)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asked for " + type + ", which is not a concrete component");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            components.Add(c);
            Serialization.InitDefaults(c);
            if (wake) Refresh(c);
            return c;
        }

        // Brings a component's Awake/OnEnable/OnDisable up to date with its object's activity.
        public static void Refresh(Component c)
        {
            if (!c) return;
            var active = c.owner.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Messages.Invoke(c, "Awake");
                if (!c) return;
            }
            var live = active && (!(c is Behaviour b) || b.enabled);
            if (live == c.live) return;
            c.live = live;
            if (!(c is MonoBehaviour mb)) return;
            if (!active) StopCoroutines(mb, co => true);
            Messages.Invoke(c, live ? "OnEnable" : "OnDisable");
        }
        public static void Refresh(GameObject go)
        {
            foreach (var g in Tree(go).ToArray())
                foreach (var c in g.components.ToArray()) Refresh(c);
        }

        // ---- destruction ----
        public static void DestroyAtFrameEnd(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
        public static void DestroyLater(Object obj, float when) { timedDestroys.Add(new KeyValuePair<Object, float>(obj, when)); }

        public static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToList();
                foreach (var g in tree) foreach (var c in g.components.ToArray()) Retire(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                keptOnLoad.Remove(go);
                foreach (var g in tree)
                {
                    foreach (var c in g.components) { c.destroyed = true; components.Remove(c); }
                    g.destroyed = true;
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject");
            else if (obj is Component c)
            {
                Retire(c);
                c.destroyed = true;
                c.owner.components.Remove(c);
                components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // OnDisable and OnDestroy of a component that is going away; its coroutines and invokes stop.
        static void Retire(Component c)
        {
            if (c.destroyed) return;
            if (c.live) { c.live = false; if (c is MonoBehaviour) Messages.Invoke(c, "OnDisable"); }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                if (c.awoken) Messages.Invoke(c, "OnDestroy");
            }
        }

        // ---- coroutines ----
        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.Owner == (object)owner && which(c)).ToList()) co.Stop();
        }

        // ---- the frame ----
        public static void NextFrame(Action action) { lock (nextFrame) nextFrame.Add(action); }

        /// <summary>
        /// No FixedUpdate is sent and no physics step runs in this loop, though Unity does both as
        /// part of its frame.
        /// </summary>
        public static void Frame()
        {
            // What a click or a test destroyed between frames is gone before this frame runs, as after the frame that took the click.
            DestroyQueued();
            Time.BeginFrame();
            Action[] due;
            lock (nextFrame) { due = nextFrame.ToArray(); nextFrame.Clear(); }
            foreach (var action in due)
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            Broadcast("Update");
            foreach (var co in coroutines.ToList()) co.Resume(false);
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here, while Unity calls it several times per frame,
            // once for each GUI event such as Layout and Repaint.
            GUI.Frame(() => Broadcast("OnGUI"));
            foreach (var co in coroutines.ToList()) co.Resume(true);
            coroutines.RemoveAll(c => c.Done);
            foreach (var td in timedDestroys.Where(p => p.Value <= Time.realtimeSinceStartup).ToList())
            {
                timedDestroys.Remove(td);
                DestroyAtFrameEnd(td.Key);
            }
            DestroyQueued();
            if (pendingScene != null) LoadPendingScene();
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void RunStarts()
        {
            for (var round = 0; round < 100; round++)
            {
                var pending = components.OfType<MonoBehaviour>().Where(m => m.live && !m.started).ToList();
                if (pending.Count == 0) return;
                foreach (var m in pending)
                {
                    if (!m || !m.live || m.started) continue;
                    m.started = true;
                    if (Messages.Invoke(m, "Start") is IEnumerator routine) StartCoroutine(m, routine, "Start");
                }
            }
        }

        // Sends an engine message to every live script (that has started, unless startedOnly is false).
        public static void Broadcast(string message, bool startedOnly = true)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToList())
                if (m && m.live && (m.started || !startedOnly)) Messages.Invoke(m, message);
        }

        static void LoadPendingScene()
        {
            var scene = pendingScene;
            pendingScene = null;
            foreach (var root in roots.ToList()) if (!keptOnLoad.Contains(root)) DestroyNow(root);
            StandIn.BuildScene?.Invoke(scene);
        }

        public static void Reset()
        {
            foreach (var root in roots.ToList()) DestroyNow(root);
            roots.Clear(); components.Clear(); coroutines.Clear(); destroyQueue.Clear();
            timedDestroys.Clear(); keptOnLoad.Clear();
            lock (nextFrame) nextFrame.Clear();
            TouchScreenKeyboard.open = null;
            GUI.Frame(() => { });
            pendingScene = null;
        }
    }
}
