// Stand-in for Unity's scene and prefab deserialization: builds objects from the JSON files under Engine.ResourcesPath and fills the serialized references no file names.
//
// Scene file (Resources/Scenes/<name>.json):  { "objects": [ <object>, ... ] }      Prefab file (Resources/<path>.json):  <object>
// <object>    = { "name": "X", "active": true, "tag": "T", "layer": 0, "components": [ <component>, ... ], "children": [ <object>, ... ] }
//               every key is optional; "active" defaults to true, a prefab's "name" to its file name.
// <component> = { "type": "StageManagerUI", "enabled": true, "fields": { "<field>": <value>, ... } }
//               "type" is a class name (the game's classes are in the global namespace; engine ones like "BoxCollider" may omit "UnityEngine.").
//               A component already added through [RequireComponent] is reused when the file names its type.
// <value>     = for value fields (numbers, strings, enum names, [Serializable] classes as objects, arrays/lists): plain JSON (Newtonsoft, Unity's field rules);
//               for a UnityEngine.Object field, or an element of an array/list of them:
//                 "res:<path>"  Resources.Load(<path>) of the field's type (ScriptableObject, prefab GameObject or its component, TextAsset, placeholder art);
//                 "/A/B"        the object at that path in this file (first part is a root's name; in a prefab, the prefab's own name),
//                               for a component field the component of that type on it;
//                 <object>      a new child of the component's object (in a ScriptableObject file: a new prefab outside the scene);
//                 { "type": "X", "name": "N", "fields": {...} }   a new child "N" (default: the field's name) carrying component X (default: the field's type),
//                               or, for a ScriptableObject field, a new instance of X with those fields;
//                 null.
// Then every serialized Component/GameObject field (public or [SerializeField], not [NonSerialized]) still null, in the game's classes, gets:
//   (a) the component of that type that a root object carries (the file's roots first, then the running scene's), else
//   (b) the nearest one on the owner's own object (the owner itself included) or an ancestor, else
//   (c) a new child object named after the field carrying a new component of that type (an empty child for GameObject and Transform fields),
//       itself filled the same way; abstract types, Component/Behaviour/MonoBehaviour fields and arrays/lists are left as they are.
// Rules (a) and (b) are skipped for GameObject and Transform fields. Filling stops at depth 12 with a warning.
// Nothing runs while a file is built; a scene's active objects then get Awake/OnEnable (roots in file order, depth-first). Prefabs are inactive templates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal sealed class Loader : JsonConverter
    {
        const int MaxDepth = 12;
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        readonly bool m_asset;
        readonly List<GameObject> m_roots = new List<GameObject>(), m_objects = new List<GameObject>();
        readonly Dictionary<GameObject, int> m_depth = new Dictionary<GameObject, int>();
        readonly List<KeyValuePair<Object, JObject>> m_fields = new List<KeyValuePair<Object, JObject>>();
        readonly JsonSerializer m_serializer;
        GameObject m_owner;

        Loader(bool asset)
        {
            m_asset = asset;
            m_serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = UnityContractResolver.Instance,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                Converters = { new StringEnumConverter(), this }
            });
        }

        internal static void LoadScene(string file)
        {
            var l = new Loader(false);
            var objects = JObject.Parse(File.ReadAllText(file))["objects"] as JArray ?? new JArray();
            foreach (var o in objects) l.m_roots.Add(l.Build((JObject)o, null, "GameObject", 0));
            l.Finish();
            foreach (var r in l.m_roots)
                if (r.activeInHierarchy) Engine.Activate(r);
        }

        internal static GameObject LoadPrefab(JObject desc, string name)
        {
            var l = new Loader(true);
            var go = l.Build(desc, null, name, 0);
            l.m_roots.Add(go);
            l.Finish();
            return go;
        }

        internal static ScriptableObject LoadAsset(JObject fields, Type type, string name)
        {
            var l = new Loader(true);
            var so = ScriptableObject.Create(type);
            so.name = name;
            l.m_fields.Add(new KeyValuePair<Object, JObject>(so, fields));
            l.Finish();
            Engine.MessageAsset(so, true);
            Engine.MessageAsset(so, false);
            return so;
        }

        internal static Type TypeByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (s_types.TryGetValue(name, out found)) return found;
            if (s_types.Count == 0) try { Assembly.Load(new AssemblyName("Game")); } catch (IOException) { }
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            found = Type.GetType(name);
            foreach (var a in assemblies) found = found ?? a.GetType(name) ?? a.GetType("UnityEngine." + name);
            foreach (var a in assemblies)
            {
                if (found != null) break;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t)) { found = t; break; }
            }
            return s_types[name] = found;
        }

        GameObject Build(JObject desc, Transform parent, string defaultName, int depth)
        {
            var go = new GameObject((string)desc["name"] ?? defaultName, parent, m_asset);
            go.m_activeSelf = (bool?)desc["active"] ?? true;
            if (desc["tag"] != null) go.tag = (string)desc["tag"];
            if (desc["layer"] != null) go.layer = (int)desc["layer"];
            m_objects.Add(go);
            m_depth[go] = depth;
            var claimed = new HashSet<Component>();
            foreach (var c in desc["components"] as JArray ?? new JArray())
            {
                var type = TypeByName((string)c["type"]);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Scene: unknown component type '" + c["type"] + "' on " + Engine.PathOf(go));
                    continue;
                }
                Component comp = null;
                foreach (var k in go.m_components)
                    if (k.GetType() == type && !claimed.Contains(k)) { comp = k; break; }
                AddComponent(go, comp ?? go.AddComponentRaw(type, true), (JObject)c, claimed);
            }
            foreach (var child in desc["children"] as JArray ?? new JArray()) Build((JObject)child, go.transform, "GameObject", depth + 1);
            return go;
        }

        void AddComponent(GameObject go, Component comp, JObject spec, HashSet<Component> claimed)
        {
            if (comp == null) return;
            claimed.Add(comp);
            if (comp is Behaviour && spec["enabled"] != null) ((Behaviour)comp).m_enabled = (bool)spec["enabled"];
            var fields = spec["fields"] as JObject;
            if (fields != null) m_fields.Add(new KeyValuePair<Object, JObject>(comp, fields));
        }

        void Finish()
        {
            for (int i = 0; i < m_fields.Count; i++) Populate(m_fields[i].Key, m_fields[i].Value);
            for (int i = 0; i < m_objects.Count; i++)
                foreach (var c in m_objects[i].m_components.ToArray())
                {
                    Serialization.ApplyDefaults(c);
                    Fill(c, c, m_depth[m_objects[i]], 0);
                }
            foreach (var pair in m_fields)
                if (pair.Key is ScriptableObject) Serialization.ApplyDefaults(pair.Key);
        }

        void Populate(Object target, JObject fields)
        {
            var owner = m_owner;
            m_owner = target is Component ? ((Component)target).gameObject : null;
            var where = m_owner != null ? Engine.PathOf(m_owner) : target.name;
            var contract = (JsonObjectContract)m_serializer.ContractResolver.ResolveContract(target.GetType());
            foreach (var p in fields.Properties())
                if (contract.Properties.GetClosestMatchProperty(p.Name) == null)
                    Debug.LogWarning("Scene: " + target.GetType().Name + " on " + where + " has no serialized field '" + p.Name + "'");
            try
            {
                using (var reader = fields.CreateReader()) m_serializer.Populate(reader, target);
            }
            catch (JsonException e) { Debug.LogError("Scene: fields of " + target.GetType().Name + " on " + where + ": " + e.Message); }
            m_owner = owner;
        }

        void Fill(Component owner, object target, int depth, int nesting)
        {
            foreach (var f in Serialization.Fields(target.GetType()))
            {
                if (Serialization.IsStandIn(f.DeclaringType)) continue;
                var t = f.FieldType;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    if (Object.Alive((Object)f.GetValue(target))) continue;
                    var v = Pick(t, owner, f.Name, depth);
                    if (v != null) f.SetValue(target, v);
                }
                else if (nesting < MaxDepth && Serialization.IsPlainClass(t))
                {
                    var v = f.GetValue(target);
                    if (v != null) Fill(owner, v, depth, nesting + 1);
                }
            }
        }

        Object Pick(Type t, Component owner, string name, int depth)
        {
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (t != typeof(GameObject) && t != typeof(Transform))
            {
                foreach (var roots in new[] { m_roots, Engine.s_roots })
                    foreach (var r in roots)
                        foreach (var c in r.m_components)
                            if (t.IsInstanceOfType(c)) return c;
                for (var p = owner.transform; p != null; p = p.m_parent)
                    foreach (var c in p.gameObject.m_components)
                        if (t.IsInstanceOfType(c)) return c;
            }
            if (t.IsAbstract) return null;
            if (depth >= MaxDepth)
            {
                Debug.LogWarning("Scene: stopped filling at depth " + MaxDepth + ": " + Engine.PathOf(owner.gameObject) + "/" + name);
                return null;
            }
            var go = new GameObject(name, owner.transform, m_asset);
            m_objects.Add(go);
            m_depth[go] = depth + 1;
            if (t == typeof(GameObject)) return go;
            return t == typeof(Transform) ? go.transform : go.AddComponentRaw(t, true);
        }

        // References in field values

        public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
        public override bool CanWrite { get { return false; } }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
        {
            var name = reader.Path;
            name = name.Substring(name.LastIndexOf('.') + 1);
            if (name.IndexOf('[') >= 0) name = name.Substring(0, name.IndexOf('['));
            return Resolve(JToken.Load(reader), type, name);
        }

        Object Resolve(JToken token, Type type, string name)
        {
            if (token.Type == JTokenType.Null) return null;
            if (token.Type == JTokenType.String)
            {
                var s = (string)token;
                if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), type);
                var go = s.StartsWith("/") ? Engine.FindIn(m_roots.ConvertAll(r => r.transform), s.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries), 0) : null;
                if (go == null) Debug.LogWarning("Scene: no object at '" + s + "' for field " + name);
                return go == null ? null : As(go, type);
            }
            var o = token as JObject;
            if (o == null) { Debug.LogWarning("Scene: bad value for field " + name + ": " + token); return null; }
            var t = TypeByName((string)o["type"]) ?? type;
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = ScriptableObject.Create(t);
                so.name = (string)o["name"] ?? name;
                if (o["fields"] is JObject) Populate(so, (JObject)o["fields"]);
                Serialization.ApplyDefaults(so);
                Engine.MessageAsset(so, true);
                Engine.MessageAsset(so, false);
                return so;
            }
            int depth;
            var parent = m_owner != null ? m_owner.transform : null;
            depth = m_owner != null && m_depth.TryGetValue(m_owner, out depth) ? depth + 1 : 0;
            if (o["components"] != null || o["children"] != null) return As(Build(o, parent, name, depth), type);
            var child = Build(new JObject { ["name"] = o["name"] ?? name }, parent, name, depth);
            if (typeof(Component).IsAssignableFrom(t) && t != typeof(Transform))
                AddComponent(child, child.AddComponentRaw(t, true), o, new HashSet<Component>());
            return As(child, type);
        }

        static Object As(GameObject go, Type type)
        {
            if (type.IsInstanceOfType(go)) return go;
            var c = go.Find(type, false, true);
            if (c == null) Debug.LogWarning("Scene: " + Engine.PathOf(go) + " has no " + type.Name);
            return c;
        }
    }
}
