/*
 * Activates the token and sends m_explosion toward the forest-day button; when TargetReached
 * fires, it plays a sound, calls OnReceivePoint on that button and hides the token.
 */
using UnityEngine;

public class ForestDayToken : MonoBehaviour
{
    public ExplosionParticle m_explosion;

    public void Play()
    {
        gameObject.SetActive(true);
        // The callback and target are assigned before SetExplosion is called.
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(StageManagerUI.Instance.m_forestDayButtonUI.transform);
        m_explosion.SetExplosion();
    }

    void TargetReached(ExplosionParticle particle)
    {
        AudioManager.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);
        StageManagerUI.Instance.m_forestDayButtonUI.OnReceivePoint();
        gameObject.SetActive(false);
    }
}
