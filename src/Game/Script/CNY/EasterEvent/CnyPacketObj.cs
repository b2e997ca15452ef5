/*
 * Shows a packet that fires an explosion particle at the CNY button in the stage UI; when the
 * particle arrives, a sound plays, the button receives a point and the packet hides again.
 */
using UnityEngine;
using Parse;

public class CnyPacketObj : MonoBehaviour
{
    public ExplosionParticle m_explosion;

    public void Play()
    {
        gameObject.SetActive(true);
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(ManagerBase<StageManagerUI>.Instance.m_cnyButtonUI.transform);
        m_explosion.SetExplosion();
    }

    void TargetReached(ExplosionParticle particle)
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_PACKET_OBTAINED);
        ManagerBase<StageManagerUI>.Instance.m_cnyButtonUI.OnReceivePoint();
        gameObject.SetActive(false);
    }
}
