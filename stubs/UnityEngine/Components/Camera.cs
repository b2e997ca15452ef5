// Stand-in for UnityEngine.Camera/Screen: an orthographic camera looking down its transform's forward (+z), with Unity's point conversions; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// New Unity cameras are perspective. This one starts orthographic, and its point
        /// conversions treat every camera as orthographic anyway.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        float m_aspect;

        static readonly List<Camera> s_all = new List<Camera>();
        public Camera() { s_all.Add(this); }

        // The first enabled camera tagged "MainCamera", else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                s_all.RemoveAll(c => c == null);
                foreach (Camera c in s_all)
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                // Unity has no such fallback: it returns null when no enabled camera carries the
                // MainCamera tag.
                return first;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; } set { m_aspect = value; } }

        // Viewport (0..1 across the view, z = distance ahead of the camera) to world and back.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize, w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real display size, but here the screen is always 720 by 1280.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }
}
