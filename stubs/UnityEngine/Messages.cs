// Part of the stand-in for the Unity engine: calls a script's message methods by name, public or not.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The engine's own messages (Awake, Update...) take no parameter; SendMessage's may take one.
        public static MethodInfo Find(Type type, string name, int maxParameters = 1)
        {
            var key = (type, name, maxParameters);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= maxParameters && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            cache[key] = found;
            return found;
        }

        // Calls the engine's message (no parameter) on the component; exceptions are logged, as the engine does.
        public static object Invoke(Component target, string name) { return Invoke(target, Find(target.GetType(), name, 0), null); }

        public static object Invoke(Component target, MethodInfo method, object value)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // Delivers the message to every script on the object; true when one had the method.
        public static bool Send(GameObject go, string name, object value)
        {
            var any = false;
            foreach (var c in go.components.OfType<MonoBehaviour>().ToArray())
            {
                var method = c ? Find(c.GetType(), name) : null;
                if (method == null) continue;
                any = true;
                Invoke(c, method, value);
            }
            return any;
        }
    }
}
