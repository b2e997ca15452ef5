// Stand-in for UnityEngine.Object: names, ids, Unity's null semantics for destroyed objects, Destroy/Instantiate/FindObjectOfType.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int m_id = ++s_nextId;
        internal bool m_destroyed, m_dying;
        string m_name = "";

        /// <summary>
        /// In this stub the name of a destroyed object can still be read and set, whereas Unity
        /// throws a MissingReferenceException.
        /// </summary>
        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }
        internal Object CloneAsset() { var o = (Object)MemberwiseClone(); o.m_id = ++s_nextId; return o; }
        public override string ToString() { return Alive(this) ? name + " (" + GetType().FullName + ")" : "null"; }
        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other) { return (other == null || other is Object) && Same(this, other as Object); }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
        static bool Same(Object a, Object b) { return Alive(a) && Alive(b) ? ReferenceEquals(a, b) : !Alive(a) && !Alive(b); }
        public static bool operator ==(Object a, Object b) { return Same(a, b); }
        public static bool operator !=(Object a, Object b) { return !Same(a, b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.m_dontDestroy = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var root in Engine.s_roots.ToArray())
            {
                if (type == typeof(GameObject) && root.activeInHierarchy) return root;
                var c = root.Find(type, true, false);
                if (c != null) return c;
            }
            return null;
        }
    }
}
