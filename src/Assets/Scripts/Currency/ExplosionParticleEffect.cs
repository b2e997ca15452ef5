/*
 * Sends one burst to several targets from a reused pool of ExplosionParticle objects: the
 * inspector's m_particle is the first, and clones under this transform are added as needed. Play
 * counts the particles in flight, each arrival hides its particle and counts down, and the
 * completion callback runs when the count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionParticleEffect : MonoBehaviour
{
    public ExplosionParticle m_particle;

    private List<ExplosionParticle> m_particleList = new List<ExplosionParticle>();
    private Callback m_onComplete;
    private int m_flyingCount;

    public void Play(Vector3 position, Transform target, Callback onComplete)
    {
        Play(position, new Transform[] { target }, onComplete);
    }

    // one particle bursts from the position to each target; onComplete when the last one arrives
    public void Play(Vector3 position, Transform[] targets, Callback onComplete)
    {
        m_onComplete = onComplete;
        m_flyingCount = targets.Length;

        // The template itself is the first pooled entry, so it is shown and moved too.
        if (m_particleList.Count == 0)
        {
            m_particleList.Add(m_particle);
        }

        for (int i = 0; i < targets.Length; i++)
        {
            if (i >= m_particleList.Count)
            {
                m_particleList.Add(Instantiate(m_particle, transform));
            }

            ExplosionParticle particle = m_particleList[i];
            particle.gameObject.SetActive(true);
            particle.transform.position = position;
            particle.SetTarget(targets[i]);
            particle.SetCallbackOnParticleReached(OnParticleReached);
            particle.SetExplosion();
        }

        // With no targets nothing will arrive, so completion happens at once.
        if (m_flyingCount == 0)
        {
            Complete();
        }
    }

    private void OnParticleReached(ExplosionParticle particle)
    {
        particle.gameObject.SetActive(false);
        m_flyingCount--;

        if (m_flyingCount == 0)
        {
            Complete();
        }
    }

    private void Complete()
    {
        // The field is cleared before the call, so a later count of zero can't repeat the
        // callback, and a Play started inside the callback keeps its own.
        Callback onComplete = m_onComplete;
        m_onComplete = null;

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
