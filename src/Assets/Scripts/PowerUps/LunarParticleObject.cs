/*
 * Drives one lunar ray's effect. Starting plays every particle system and fades the glow in from
 * zero to the given alpha. Stopping halts the particles and fades the glow out over 0.3 s,
 * deactivating the glow object only when that fade completes.
 */
using DG.Tweening;
using UnityEngine;

// the lunar ray of one critical talent: its particles and its glow sprite
[System.Serializable]
public class LunarParticleObject
{
    public ParticleSystem[] m_particles;
    public tk2dSprite m_glowSprite;

    public void StartPlayParticle(float alpha, float duration, Ease ease)
    {
        for (int i = 0; i < m_particles.Length; i++)
        {
            m_particles[i].Play();
        }

        m_glowSprite.gameObject.SetActive(true);
        // Alpha is reset to zero first, so the fade-in always starts from invisible however the
        // last fade ended.
        m_glowSprite.SetAlpha(0f);
        m_glowSprite.DoTweenFade(alpha, duration).SetEase(ease);
    }

    public void StopParticle()
    {
        for (int i = 0; i < m_particles.Length; i++)
        {
            m_particles[i].Stop();
        }

        // Deactivation waits for the fade-out's OnComplete, so the glow stays visible while it
        // fades.
        m_glowSprite.DoTweenFade(0f, 0.3f).OnComplete(() => { m_glowSprite.gameObject.SetActive(false); });
    }
}
