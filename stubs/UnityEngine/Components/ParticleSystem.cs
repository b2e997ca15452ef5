// Stand-in for UnityEngine.ParticleSystem: keeps its settings and simulates particle counts and lifetimes over the engine's Time.time; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Settings. Without scenes, a system defaults to a short one-shot so that code waiting for IsAlive() goes on.
        [SerializeField] float m_duration = 1f;
        [SerializeField] bool m_loop;
        [SerializeField] MinMaxCurve m_startLifetime = 1f;
        [SerializeField] MinMaxGradient m_startColor = Color.white;
        [SerializeField] int m_maxParticles = 1000;
        [SerializeField] bool m_emissionEnabled = true;
        [SerializeField] MinMaxCurve m_rateOverTime = 10f;
        [SerializeField] MinMaxCurve m_velocityX;

        public uint randomSeed { get; set; }

        // Runtime state.
        [NonSerialized] bool m_playing, m_emitting;
        [NonSerialized] float m_playStart, m_lastTime, m_toEmit;
        [NonSerialized] List<Particle> m_particles;

        public struct Particle
        {
            public Vector3 position;
            public float startLifetime, remainingLifetime;
        }

        public struct MinMaxCurve
        {
            /// <summary>
            /// Only a constant is held here. Unity's MinMaxCurve also has curve and random-between
            /// modes, which cannot be expressed in this stub.
            /// </summary>
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            /// <summary>
            /// Only a single colour is held here. Unity's gradient and random-colour modes are
            /// absent.
            /// </summary>
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // The modules are views on their system, as in Unity: a copy of one still sets the system.
        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public float duration { get { return s.m_duration; } set { s.m_duration = value; } }
            public bool loop { get { return s.m_loop; } set { s.m_loop = value; } }
            public MinMaxCurve startLifetime { get { return s.m_startLifetime; } set { s.m_startLifetime = value; } }
            public MinMaxGradient startColor { get { return s.m_startColor; } set { s.m_startColor = value; } }
            public int maxParticles { get { return s.m_maxParticles; } set { s.m_maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get { return s.m_emissionEnabled; } set { s.Advance(); s.m_emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.m_rateOverTime; } set { s.Advance(); s.m_rateOverTime = value; } }
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem s;
            internal VelocityOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public MinMaxCurve x { get { return s.m_velocityX; } set { s.m_velocityX = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public Color startColor { get { return m_startColor.color; } set { m_startColor = value; } }
        public int maxParticles { get { return m_maxParticles; } set { m_maxParticles = value; } }

        public bool isPlaying { get { Advance(); return m_playing; } }
        public bool isEmitting { get { Advance(); return m_emitting; } }
        public int particleCount { get { Advance(); return m_particles.Count; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem s in Family(withChildren))
            {
                s.Advance();
                if (s.m_emitting) continue;
                s.m_playing = s.m_emitting = true;
                s.m_playStart = s.m_lastTime = Time.time;
                s.m_toEmit = 0f;
            }
        }

        // Stops emitting; the particles already out live their lifetime.
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem s in Family(withChildren)) { s.Advance(); s.m_emitting = false; s.Settle(); }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem s in Family(withChildren)) { s.Advance(); s.m_particles.Clear(); s.Settle(); }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem s in Family(withChildren))
                if (s.isEmitting || s.particleCount > 0) return true;
            return false;
        }

        public void Emit(int count)
        {
            Advance();
            Spawn(count, Time.time);
        }

        public int GetParticles(Particle[] particles)
        {
            Advance();
            float now = Time.time;
            int n = Math.Min(particles.Length, m_particles.Count);
            for (int i = 0; i < n; i++)
            {
                Particle p = m_particles[i];
                float age = p.startLifetime - (p.remainingLifetime - now);
                // Positions change only by the constant x velocity over lifetime. Start speed,
                // shape, gravity and Unity's other modules play no part, so every particle starts
                // at the transform's position.
                particles[i] = new Particle
                {
                    position = p.position + new Vector3(m_velocityX.constant * age, 0f, 0f),
                    startLifetime = p.startLifetime,
                    remainingLifetime = p.startLifetime - age
                };
            }
            return n;
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        // Brings the simulation up to Time.time: emission at the rate until the duration ends (unless looping), deaths at the end of each lifetime.
        void Advance()
        {
            if (m_particles == null) m_particles = new List<Particle>();
            float now = Time.time;
            if (m_emitting)
            {
                float end = m_loop ? now : Math.Min(now, m_playStart + m_duration);
                if (m_emissionEnabled && end > m_lastTime)
                {
                    m_toEmit += m_rateOverTime.constant * (end - m_lastTime);
                    int count = (int)m_toEmit;
                    m_toEmit -= count;
                    Spawn(count, end);
                }
                m_lastTime = Math.Max(m_lastTime, end);
                if (!m_loop && now >= m_playStart + m_duration) m_emitting = false;
            }
            // While kept here, remainingLifetime holds the time of death.
            m_particles.RemoveAll(p => p.remainingLifetime <= now);
            Settle();
        }

        void Settle() { if (!m_emitting && m_particles.Count == 0) m_playing = false; }

        void Spawn(int count, float birth)
        {
            float life = m_startLifetime.constant;
            Vector3 at = transform.position;
            for (int i = 0; i < count && m_particles.Count < m_maxParticles; i++)
                m_particles.Add(new Particle { position = at, startLifetime = life, remainingLifetime = birth + life });
        }
    }
}
