/*
 * A pumpkin token that spins while an explosion particle flies it to the Halloween event button,
 * where arrival plays a sound, credits one pumpkin and hides the token.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class HalloweenToken : MonoBehaviour
{
	public ExplosionParticle m_explosion;

	public void Play()
	{
		gameObject.SetActive(true);

		m_explosion.SetCallbackOnParticleReached(TargetReached);
		m_explosion.SetTarget(ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.transform);
		m_explosion.SetExplosion();

		StartCoroutine(RotateRoutine());
	}

	void TargetReached(ExplosionParticle particle)
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);
		ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.OnReceivePumpkin();
		gameObject.SetActive(false);
	}

	IEnumerator RotateRoutine()
	{
		// Runs until TargetReached deactivates the object, which stops its coroutines.
		while (true)
		{
			transform.eulerAngles += Vector3.forward * 250f * Time.deltaTime;
			yield return null;
		}
	}
}
