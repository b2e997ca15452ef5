// Stand-in for UnityEngine.GameObject: components, activation with OnEnable/OnDisable propagation, tags, layers, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>
    /// Unity's GetComponents, GetComponentInChildren, GetComponentInParent, TryGetComponent and the
    /// tag searches FindWithTag and FindGameObjectsWithTag have no counterpart on this class.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_asset, m_dontDestroy;
        readonly Transform m_transform;

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any integer is stored here, though Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null, false) { }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

        internal GameObject(string name, Transform parent, bool asset)
        {
            this.name = name;
            m_asset = asset;
            m_transform = new Transform { m_gameObject = this };
            m_components.Add(m_transform);
            if (parent != null) m_transform.Attach(parent);
            else if (!asset) Engine.s_roots.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return !m_asset && ActiveChain; } }
        internal bool ActiveChain { get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.ActiveChain); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was == activeInHierarchy) return;
            if (value) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // Unity's GameObject.Find: the first active object of that name (or root path with '/')
        public static GameObject Find(string name)
        {
            if (name.Contains("/")) { var go = Engine.Find(name); return go != null && go.activeInHierarchy ? go : null; }
            GameObject found = null;
            foreach (var root in Engine.s_roots.ToArray())
                Walk(root, g => { if (found == null && g.name == name) found = g; }, true, false);
            return found;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            int before = m_components.Count;
            var c = AddComponentRaw(componentType, true);
            if (activeInHierarchy)
                for (int i = before; i < m_components.Count; i++)
                    if (m_components[i] is MonoBehaviour) Engine.Wake((MonoBehaviour)m_components[i]);
            return c;
        }

        internal Component AddComponentRaw(Type type, bool required)
        {
            if (type == typeof(Transform)) return m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type.Name);
                return null;
            }
            if (required)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in r.m_types)
                        if (t != null && !t.IsAbstract && Find(t, false, true) == null) AddComponentRaw(t, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Serialization.ApplyDefaults(c);
            if (!m_asset && c is MonoBehaviour) Engine.s_behaviours.Add((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)Find(typeof(T), false, true); }
        public Component GetComponent(Type type) { return Find(type, false, true); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Walk(this, go =>
            {
                foreach (var c in go.m_components) if (c is T) list.Add((T)(object)c);
            }, true, includeInactive);
            return list.ToArray();
        }

        internal Component Find(Type type, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !ActiveChain) return null;
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            if (children)
                foreach (var t in m_transform.m_children)
                {
                    var r = t.gameObject.Find(type, true, includeInactive);
                    if (r != null) return r;
                }
            return null;
        }

        internal static void Walk(GameObject go, Action<GameObject> visit, bool children, bool includeInactive)
        {
            if (!includeInactive && !go.ActiveChain) return;
            visit(go);
            if (children) foreach (var t in go.m_transform.m_children.ToArray()) Walk(t.gameObject, visit, true, includeInactive);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || !Alive(c)) continue;
                var m = Engine.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
