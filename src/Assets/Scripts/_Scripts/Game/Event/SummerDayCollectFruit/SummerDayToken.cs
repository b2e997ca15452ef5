/*
 * Flies a point particle to the summer event button: Play activates it and starts the explosion
 * toward the button, and on arrival a sound plays, the button is credited and the object hides.
 */
using UnityEngine;

public class SummerDayToken : MonoBehaviour {
    public ExplosionParticle m_explosion;

    public void Play() {
        gameObject.SetActive(true);
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(ManagerBase<StageManagerUI>.Instance.m_summerDayButtonUI.transform);
        m_explosion.SetExplosion();
    }

    private void TargetReached(ExplosionParticle particle) {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_GIVE_AFFECTION);
        ManagerBase<StageManagerUI>.Instance.m_summerDayButtonUI.OnReceivePoint();
        this.gameObject.SetActive(false);
    }
}
