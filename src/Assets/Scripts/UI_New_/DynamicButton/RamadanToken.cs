/*
 * Sends an explosion particle to the Ramadan event button; on arrival it plays a sound, tells the
 * button an egg was received and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class RamadanToken : MonoBehaviour
{
	public ExplosionParticle m_explosion;
	
	public void Play()
	{
		gameObject.SetActive(true);

		m_explosion.SetCallbackOnParticleReached(TargetReached);
		m_explosion.SetTarget(ManagerBase<StageManagerUI>.Instance.m_ramadanEventButtonUI.transform);
		m_explosion.SetExplosion();
	}

	void TargetReached(ExplosionParticle particle)
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);
		ManagerBase<StageManagerUI>.Instance.m_ramadanEventButtonUI.OnReceiveEgg();
		gameObject.SetActive(false);
	}
}
