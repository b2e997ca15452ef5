/*
 * Sends an explosion particle to the Rio Carnival button, crediting a point with a sound on
 * arrival and then hiding itself.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class RioCarnivalToken : MonoBehaviour
{
	public ExplosionParticle m_explosion;

	public Transform m_spriteTrans;
	public float m_rotSpeed = 2.0f;

	public void Play()
	{
		gameObject.SetActive(true);

		m_explosion.SetCallbackOnParticleReached(TargetReached);
		m_explosion.SetTarget(ManagerBase<StageManagerUI>.Instance.m_rioCarnivalButtonUI.transform);
		m_explosion.SetExplosion();
	}

	void TargetReached(ExplosionParticle particle)
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_PACKET_OBTAINED);
		ManagerBase<StageManagerUI>.Instance.m_rioCarnivalButtonUI.OnReceivePoint();
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// Spins the sprite about the negative z axis at m_rotSpeed degrees per second, only while
		// the object is active.
		m_spriteTrans.eulerAngles += Vector3.back * m_rotSpeed * Time.deltaTime;
	}
}
