/*
 * Activates the mooncake and sends m_explosion to the mid-autumn event button; when TargetReached
 * fires, it plays a sound, calls OnReceivePoint on that button and hides the object.
 */
using UnityEngine;

public class MidAutumnMooncake : MonoBehaviour
{
    public ExplosionParticle m_explosion;

    public void Play()
    {
        gameObject.SetActive(true);
        // The callback and target are set before SetExplosion.
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(StageManagerUI.Instance.m_midAutumnEventButtonUI.transform);
        m_explosion.SetExplosion();
    }

    void TargetReached(ExplosionParticle particle)
    {
        AudioManager.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);

        StageManagerUI.Instance.m_midAutumnEventButtonUI.OnReceivePoint();
        gameObject.SetActive(false);
    }
}
