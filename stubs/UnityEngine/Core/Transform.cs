// Stand-in for UnityEngine.Transform: the parent/children hierarchy and local/world position, rotation and scale (world = parent × local TRS).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_position, m_scale = new Vector3(1f, 1f, 1f);
        Quaternion m_rotation = new Quaternion(0f, 0f, 0f, 1f);

        internal Transform() { }

        public Vector3 localPosition { get { return m_position; } set { m_position = value; } }
        public Quaternion localRotation { get { return m_rotation; } set { m_rotation = value; } }
        public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }
        public Vector3 localEulerAngles { get { return m_rotation.eulerAngles; } set { m_rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_position : m_parent.TransformPoint(m_position); }
            set { m_position = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_rotation : m_parent.rotation * m_rotation; }
            set { m_rotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = m_rotation * Vector3.Scale(m_scale, point) + m_position;
            return m_parent == null ? p : m_parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_parent != null) point = m_parent.InverseTransformPoint(point);
            var p = Quaternion.Inverse(m_rotation) * (point - m_position);
            return new Vector3(Div(p.x, m_scale.x), Div(p.y, m_scale.y), Div(p.z, m_scale.z));
        }
        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { m_rotation = m_rotation * Quaternion.Euler(eulers); }
        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }
        /// <summary>
        /// An index outside 0 to childCount - 1 throws the List's ArgumentOutOfRangeException here,
        /// where Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            for (var t = p; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor."); return; }
            var go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p != null) { var ps = p.lossyScale; scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z)); }
                m_scale = scale;
            }
            if (was == go.activeInHierarchy) return;
            if (was) Engine.Deactivate(go);
            else Engine.Activate(go);
        }

        internal void Attach(Transform p)
        {
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else if (!gameObject.m_asset) Engine.s_roots.Add(gameObject);
        }
        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.s_roots.Remove(gameObject);
            m_parent = null;
        }
    }
}
