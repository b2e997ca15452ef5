// Stand-in for UnityEngine.Resources: reads <Engine.ResourcesPath>/<path>.json (a ScriptableObject's fields, a prefab, or a TextAsset's text); art is a blank placeholder.
// A file is a prefab when it is a JSON object with "components" or "children" (format in Loader.cs); a ScriptableObject of the type its "$type" names,
// else of the requested type, else of the type named like the file; anything else is a TextAsset whose text is the whole file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            bool art = type != typeof(Object) && !type.IsAbstract && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset);
            var key = art ? path + "|" + type.FullName : type == typeof(TextAsset) ? path + "|text" : path;
            Object asset;
            if (!s_cache.TryGetValue(key, out asset) || !Object.Alive(asset))
            {
                var file = Path.Combine(Engine.ResourcesPath, path + ".json");
                asset = art ? Placeholder(type, path) : File.Exists(file) ? Read(path, file, type) : null;
                if (asset == null)
                {
                    Debug.LogWarning("Resources.Load: no " + type.Name + " at '" + path + "'");
                    return null;
                }
                s_cache[key] = asset;
            }
            if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Placeholder(Type type, string path)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return o;
        }

        static Object Read(string path, string file, Type type)
        {
            var text = File.ReadAllText(file);
            var name = Path.GetFileName(path);
            JObject o = null;
            if (type != typeof(TextAsset))
                try { o = JToken.Parse(text) as JObject; } catch (JsonException) { }
            if (o != null && (o["components"] != null || o["children"] != null)) return Loader.LoadPrefab(o, name);
            var so = o == null ? null : Loader.TypeByName((string)o["$type"]) ?? (typeof(ScriptableObject).IsAssignableFrom(type) ? type : Loader.TypeByName(name));
            if (so == null || !typeof(ScriptableObject).IsAssignableFrom(so)) return new TextAsset(text) { name = name };
            o.Remove("$type");
            return Loader.LoadAsset(o, so, name);
        }
    }
}
