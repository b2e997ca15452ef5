// Stand-in for UnityEngine.AnimationCurve/Keyframe: keys with tangents, evaluated by cubic Hermite interpolation (clamped outside the keys).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Unity's Keyframe also carries in and out weights and a weighted mode; without them every
        /// segment here is an unweighted cubic Hermite, as Unity evaluates keys whose weightedMode
        /// is None.
        /// </summary>
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_keys, (p, q) => p.time.CompareTo(q.time));
            }
        }

        public int length { get { return m_keys.Length; } }

        public float Evaluate(float time)
        {
            int n = m_keys.Length;
            if (n == 0) return 0f;
            if (time <= m_keys[0].time) return m_keys[0].value;
            if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
            int i = 1;
            while (m_keys[i].time < time) i++;
            Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
            // An infinite tangent means a step: hold the left key's value.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }
    }
}
