// Part of the stand-in for the Unity engine: Resources, served from the folder StandIn.ResourcesPath,
// with blank placeholders for missing art and prefabs that carry the script they are named after.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, Type> scripts;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = Find(path, systemTypeInstance);
            if (asset) loaded[key] = asset;
            return asset;
        }

        static Object Find(string path, Type type)
        {
            var file = FileFor(path);
            if (file != null && (type == typeof(TextAsset) || (type == typeof(Object) && Path.GetExtension(file) != ".prefab")))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (type == typeof(TextAsset)) return null;
            return Asset(Path.GetFileNameWithoutExtension(path), type);
        }

        static string FileFor(string path)
        {
            var full = Path.Combine(StandIn.ResourcesPath, path);
            if (File.Exists(full)) return full;
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
        }

        // An asset that no file holds: a prefab for GameObject (and untyped) loads, else a blank one of the type.
        internal static Object Asset(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return Prefab(name, type);
            return Blank(name, type);
        }

        internal static Object Blank(string name, Type type)
        {
            if (type.IsAbstract || type == typeof(Object)) type = type == typeof(Texture) ? typeof(Texture2D) : null;
            if (type == null || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)
                || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        // A prefab placeholder, out of the scene: named like a script of the loaded assemblies (bundles
        // give lower-case paths), it carries that script, filled, and takes the script's name; the player completes the rest.
        static Object Prefab(string name, Type wanted = null)
        {
            var script = wanted ?? ScriptNamed(name);
            var go = new GameObject(script != null && wanted == null ? script.Name : name) { isAsset = true };
            Engine.RemoveRoot(go);
            Component c = null;
            if (script != null && (c = Engine.AddComponentTo(go, script, false))) Serialization.Fill(c);
            StandIn.BuildPrefab?.Invoke(go);
            return wanted == null ? (Object)go : c;
        }

        static Type ScriptNamed(string name)
        {
            if (scripts == null)
            {
                scripts = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1))
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && !scripts.ContainsKey(t.Name)) scripts[t.Name] = t;
                }
            }
            Type found;
            return scripts.TryGetValue(name, out found) ? found : null;
        }

        // Drops the cache, so that assets nothing else holds can go; later loads read them again.
        public static void UnloadUnusedAssets() { loaded.Clear(); }

        internal static void Reset() { loaded.Clear(); }
    }
}
