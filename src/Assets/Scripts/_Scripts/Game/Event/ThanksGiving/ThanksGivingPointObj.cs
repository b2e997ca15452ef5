/*
 * Sends a point particle to the Thanksgiving button, which is credited on arrival before the
 * object hides, while a sprite spins.
 */
using UnityEngine;

public class ThanksGivingPointObj : MonoBehaviour {

    public ExplosionParticle m_explosion;
    public Transform m_spriteTrans;
    public float m_rotSpeed = 2f;

    public void Play() {
        gameObject.SetActive(true);
        m_explosion.SetCallbackOnParticleReached(TargetReached);
        m_explosion.SetTarget(ManagerBase<StageManagerUI>.Instance.m_thanksGivingButtonUI.transform);
        m_explosion.SetExplosion();
    }

    private void TargetReached(ExplosionParticle particle) {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_PACKET_OBTAINED);
        ManagerBase<StageManagerUI>.Instance.m_thanksGivingButtonUI.OnReceivePoint();
        this.gameObject.SetActive(false);
    }

    void Update() {
        // Spins about negative z at m_rotSpeed degrees per second; 2 gives one turn in 180 s.
        m_spriteTrans.eulerAngles += Vector3.back * m_rotSpeed * Time.deltaTime;
    }
}
