/*
 * Activates the token and points m_explosion at the fairy-day button; when TargetReached is called
 * back, it plays a sound, calls OnReceivePoint on that button and hides the token.
 */
using UnityEngine;

public class FairyDayToken : MonoBehaviour
{
    public ExplosionParticle m_explosion;

    public void Play()
    {
        gameObject.SetActive(true);
        // The callback and target are both set before SetExplosion is called.
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(StageManagerUI.Instance.m_fairyDayButtonUI.transform);
        m_explosion.SetExplosion();
    }

    void TargetReached(ExplosionParticle particle)
    {
        AudioManager.Instance.PlaySFX(AudioDefination.GUILD_GIVE_AFFECTION);
        StageManagerUI.Instance.m_fairyDayButtonUI.OnReceivePoint();
        gameObject.SetActive(false);
    }
}
