/*
 * Activates the token and aims m_explosion at the May event button; when TargetReached fires, it
 * plays a sound, calls OnReceivePoint on that button and hides the token.
 */
using UnityEngine;

public class MayCovidToken : MonoBehaviour
{
    public ExplosionParticle m_explosion;

    public void Play()
    {
        gameObject.SetActive(true);
        // The callback is registered before SetExplosion is called.
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(StageManagerUI.Instance.m_mayCovidButtonUI.transform);
        m_explosion.SetExplosion();
    }

    void TargetReached(ExplosionParticle particle)
    {
        AudioManager.Instance.PlaySFX(AudioDefination.GUILD_GIVE_AFFECTION);
        StageManagerUI.Instance.m_mayCovidButtonUI.OnReceivePoint();
        gameObject.SetActive(false);
    }
}
