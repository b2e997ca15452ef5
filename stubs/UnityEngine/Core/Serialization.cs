// Stand-in for Unity's serialization: which fields are serialized, their never-null defaults, Instantiate's deep copy, and the Newtonsoft contract used for Resources and scene files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// In this stub nested plain classes stop at 7 levels: deeper fields get no defaults and
        /// Instantiate copies them as null, whereas Unity's serializer goes 10 levels deep.
        /// </summary>
        const int MaxNesting = 7;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // Stand-in components (this assembly) keep all their fields, as the native/plug-in components keep their inspector state.
        internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
        }

        // Unity's rules: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type; base class fields first.
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsCore(t); t = t.BaseType)
            {
                var level = new List<FieldInfo>();
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || IsStandIn(t) || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, false))
                        level.Add(f);
                list.InsertRange(0, level);
            }
            return s_fields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t == typeof(object)) return false;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSerializable(t.GetGenericArguments()[0], true);
            // In this stub any struct counts as serializable, including ones without
            // [Serializable] and System structs such as DateTime, while Unity serializes only its
            // own built-in structs and structs marked [Serializable].
            if (t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsPlainClass(Type t)
        {
            return !t.IsValueType && !t.IsArray && t != typeof(string) && !IsList(t) && !typeof(Object).IsAssignableFrom(t) && IsSerializable(t, false);
        }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // What Unity's serializer leaves in a field that holds nothing: "" for strings, empty arrays and lists, a new instance of a [Serializable] class.
        internal static void ApplyDefaults(object target, int nesting = 0)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (IsStandIn(f.DeclaringType)) continue;
                var t = f.FieldType;
                var v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) v = Activator.CreateInstance(t);
                    else if (IsPlainClass(t) && nesting < MaxNesting) v = New(t);
                    if (v != null) f.SetValue(target, v);
                }
                if (nesting >= MaxNesting) continue;
                if (v != null && IsPlainClass(t)) ApplyDefaults(v, nesting + 1);
                var list = v as IList;
                if (list == null || t == typeof(string)) continue;
                var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (!IsPlainClass(e)) continue;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null) list[i] = New(e);
                    ApplyDefaults(list[i], nesting + 1);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int nesting)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, nesting));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int nesting)
        {
            if (v == null) return null;
            var o = v as Object;
            if (!ReferenceEquals(o, null)) { Object c; return map.TryGetValue(o, out c) ? c : o; }
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            var a = v as Array;
            if (a != null)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, nesting), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) r.Add(Copy(e, map, nesting));
                return r;
            }
            if (nesting >= MaxNesting) return null;
            var copy = New(t);
            CopyFields(v, copy, map, nesting + 1);
            return copy;
        }
    }

    // Instantiate: a deep copy of the GameObject hierarchy; references into the copied hierarchy point into the copy.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null)
            {
                var so = original as ScriptableObject;
                var copy = so != null ? ScriptableObject.Create(so.GetType()) : original.CloneAsset();
                if (so != null) Serialization.CopyFields(so, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (so != null) { Engine.MessageAsset((ScriptableObject)copy, true); Engine.MessageAsset((ScriptableObject)copy, false); }
                return copy;
            }
            var go = CopyTree(src, parent, map);
            go.name = src.name + "(Clone)";
            var t = go.transform;
            if (parent == null)
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
            }
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) Serialization.CopyFields(pair.Key, pair.Value, map, 0);
            if (place)
            {
                t.position = position;
                t.rotation = rotation;
            }
            if (go.activeInHierarchy) Engine.Activate(go);
            return original is GameObject ? go : map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, parent, false) { m_activeSelf = src.m_activeSelf, tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentRaw(c.GetType(), false);
                if (copy is Behaviour) ((Behaviour)copy).m_enabled = ((Behaviour)c).m_enabled;
                map[c] = copy;
            }
            foreach (var child in src.transform.m_children.ToArray()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }
    }

    // Newtonsoft contract with Unity's rules: serialized fields only (stand-in types also take their public settable properties).
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        internal static readonly UnityContractResolver Instance = new UnityContractResolver();

        protected override List<MemberInfo> GetSerializableMembers(Type type)
        {
            var list = new List<MemberInfo>(Serialization.Fields(type));
            if (Serialization.IsStandIn(type))
                foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0 && Serialization.IsSerializable(p.PropertyType, false)) list.Add(p);
            return list;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }
}
