// Stand-in for UnityEngine's renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer): they keep their values and draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        // The drawn area around the transform, in its local space (a unit quad unless a sprite stand-in sets it).
        public Bounds localBounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        [NonSerialized] bool m_ownMaterial;

        // Like Unity, the first read gives this renderer its own copy of the shared material (a blank one when it has none).
        public Material material
        {
            get
            {
                if (!m_ownMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); m_ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_ownMaterial = true; }
        }

        public Bounds bounds { get { return WorldSpace.ToWorld(transform, localBounds.center, localBounds.size); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_positions = { Vector3.zero, Vector3.forward };
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get { return m_positions.Length; }
            set { Array.Resize(ref m_positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_positions.Length) m_positions[index] = position;
            else Debug.Log("LineRenderer.SetPosition index out of bounds!");
        }

        public Vector3 GetPosition(int index) { return m_positions[index]; }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    // World-space helpers shared by renderers and colliders (the transform's world matrix, its scale down the hierarchy).
    static class WorldSpace
    {
        internal static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }

        internal static Matrix4x4 Matrix(Transform t) { return Matrix4x4.TRS(t.position, t.rotation, LossyScale(t)); }

        // The axis-aligned world box around a local box.
        internal static Bounds ToWorld(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = Matrix(t);
            Vector3 e = Vector3.zero;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    e[i] += Math.Abs(m[i, j]) * size[j] * 0.5f;
            return new Bounds(m.MultiplyPoint3x4(center), e * 2f);
        }
    }
}
