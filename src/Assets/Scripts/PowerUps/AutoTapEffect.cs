/*
 * Shows a particle at the auto-tap finger position while tracing is allowed. Init enables the
 * object and starts TraceInput, which each frame checks m_dontTrace, plays or stops the particle
 * when it changes, and follows StageManager's finger position at a fixed Z of -490.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AutoTapEffect : MonoBehaviour
{
	public ParticleSystem	m_particleObject;
	public GameObject		m_starParticle;

	/// <summary>
	/// Set true by Init, and nothing in this class sets it false; while true the particle stays
	/// stopped and unmoved.
	/// </summary>
	public bool				m_dontTrace;

	/// <summary>
	/// Lets Play and Stop run only when the state changes.
	/// </summary>
	bool					m_particleStopped;

	public void Init()
	{
		m_particleStopped = true;
		m_dontTrace = true;
		gameObject.SetActive(true);
		m_starParticle.SetActive(false);
		StartCoroutine("TraceInput");
	}

	public void Deinit()
	{
		m_particleStopped = true;
		gameObject.SetActive(false);
		// Stopping by name works only because Init started the coroutine by the same string.
		StopCoroutine("TraceInput");
	}

	public IEnumerator TraceInput()
	{
		Vector3 fingerPos = ManagerBase<StageManager>.Instance.m_autoTapFingerPos;
		fingerPos.z = -490f;
		m_particleObject.transform.position = fingerPos;
		while (true)
		{
			yield return null;
			if(m_dontTrace) {
				if(m_particleStopped == false) {
					m_particleStopped = true;
					m_particleObject.Stop();
				}
				continue;
			}

			if (m_particleStopped)
			{
				m_particleStopped = false;
				m_starParticle.SetActive(true);
				m_particleObject.Play();
			}

			fingerPos = ManagerBase<StageManager>.Instance.m_autoTapFingerPos;
			fingerPos.z = -490f;
			m_particleObject.transform.position = fingerPos;
		}
	}

}
