// Part of the stand-in for the Unity engine: what the engine's serializer does to a script's fields —
// defaults on creation, copies on Instantiate, and the placeholders a scene or prefab would supply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        const int ArrayPlaceholders = 8, FillDepth = 4, FillBudget = 2000;
        static readonly Assembly engine = typeof(Object).Assembly;

        // Public or [SerializeField] instance fields of the script's own classes (not the engine's).
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != engine; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                        yield return f;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == engine) || IsPlainSerializable(t);
        }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsPlainSerializable(Type t)
        {
            return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && !t.IsPrimitive && t.Assembly != typeof(object).Assembly;
        }

        static object NewPlain(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
        }

        // The serializer never leaves a string, array, list or plain serializable object null.
        public static void InitDefaults(object target) { InitDefaults(target, 0); }
        static void InitDefaults(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsPlainSerializable(t) && !t.IsValueType && depth < 7)
                {
                    var value = NewPlain(t);
                    InitDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        // Copies the serialized state of one component to its clone; references into the cloned
        // hierarchy are pointed at the clone's objects.
        public static void CopyInto(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            if (from.GetType().Assembly == engine) { CopyEngineState(from, to, map); return; }
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        // The engine's own components keep their state in their own fields.
        static void CopyEngineState(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o ? o : null; }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == engine)) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(Copy(item, map, depth));
                return list;
            }
            if (!IsPlainSerializable(t) || depth >= 7) return null;
            var clone = NewPlain(t);
            foreach (var f in SerializedFields(t)) f.SetValue(clone, Copy(f.GetValue(value), map, depth + 1));
            return clone;
        }

        // Plays the part of a scene or prefab: fills the script's empty references with blank
        // placeholders named after the field, children of the script's object.
        public static void Fill(Component target) { Fill(target, new List<Component>(), 0, new int[1]); }

        // chain: the scripts being filled; a reference of one of their types points at that script, as a
        // scene's reference to the script above it does, so no second copy of it is made;
        // made: placeholders made so far, which stops at FillBudget.
        static void Fill(Component target, List<Component> chain, int depth, int[] made)
        {
            chain.Add(target);
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (t.IsArray && Fillable(t.GetElementType()))
                {
                    var current = (Array)f.GetValue(target);
                    if (current != null && current.Length > 0) continue;
                    var array = Array.CreateInstance(t.GetElementType(), ArrayPlaceholders);
                    for (var i = 0; i < array.Length; i++) array.SetValue(Placeholder(target, f.Name + "[" + i + "]", t.GetElementType(), chain, depth, made), i);
                    f.SetValue(target, array);
                }
                else if (IsList(t) && Fillable(t.GetGenericArguments()[0]))
                {
                    var list = (IList)f.GetValue(target) ?? (IList)Activator.CreateInstance(t);
                    if (list.Count == 0)
                        for (var i = 0; i < ArrayPlaceholders; i++) list.Add(Placeholder(target, f.Name + "[" + i + "]", t.GetGenericArguments()[0], chain, depth, made));
                    f.SetValue(target, list);
                }
                else if (Fillable(t) && !(f.GetValue(target) as Object))
                    f.SetValue(target, Placeholder(target, f.Name, t, chain, depth, made));
            }
            chain.Remove(target);
        }

        static bool Fillable(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
        }

        static Object Placeholder(Component owner, string name, Type type, List<Component> chain, int depth, int[] made)
        {
            var outer = chain.FirstOrDefault(type.IsInstanceOfType);
            if (outer) return outer;
            if (++made[0] > FillBudget) return null;
            if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
                return Resources.Blank(name, type);
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            var c = Engine.AddComponentTo(go, type, false);
            if (depth < FillDepth) Fill(c, chain, depth + 1, made);
            return c;
        }
    }
}
