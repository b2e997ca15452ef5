/*
 * A pooled firework effect: Pool is true while the object is inactive and free, and Play bursts
 * the particle with a sound, then returns the object to the pool once the particle dies.
 */
using System.Collections;
using UnityEngine;

public class RioFireworkParticle : MonoBehaviour {
    public ParticleSystem m_fireworkParticle;

    private bool m_isPlaying;

    public bool Pool {
        get {
            return !this.gameObject.activeSelf;
        }
        set {
            this.gameObject.SetActive(!value);
        }
    }

    public void Play() {
        if (!m_isPlaying) {
            m_fireworkParticle.Play();
            m_isPlaying = true;
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_ROCKET_BURST);
            this.StartCoroutine(CheckParticleAlive());
        }
    }

    IEnumerator CheckParticleAlive() {
        while (m_fireworkParticle.IsAlive()) {
            yield return null;
        }
        Pool = true;
        m_isPlaying = false;
    }
}
