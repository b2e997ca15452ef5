// Stand-in for UnityEngine's asset types: ScriptableObject, TextAsset, and blank placeholders for the art (sprites, textures, audio clips, materials...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Create(type);
            Engine.MessageAsset(so, true);
            Engine.MessageAsset(so, false);
            return so;
        }

        internal static ScriptableObject Create(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.ApplyDefaults(so);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }
    public class Shader : Object { }
    public class Font : Object { }
    public class Mesh : Object { }

    public class Material : Object
    {
        /// <summary>
        /// Only texture scales and offsets are stored, keyed by property name. Unity materials also
        /// hold a shader, colours and textures, and no Material(Shader) constructor exists here.
        /// </summary>
        readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>(), m_offsets = new Dictionary<string, Vector2>();

        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
        }

        public Vector2 mainTextureOffset { get { Vector2 v; return m_offsets.TryGetValue("_MainTex", out v) ? v : default(Vector2); } set { m_offsets["_MainTex"] = value; } }
        public void SetTextureScale(string name, Vector2 value) { m_scales[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
    }
}
