/*
 * Quest-map node that shows either an in-progress spiral or a completed light with its circle base
 * and particle. SetInProgress and SetAsComplete switch instantly. The two coroutines make the same
 * switch with a fade and finish only when their alpha tween completes, so callers can yield on
 * them.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class QuestLightUpNode : QuestNodeBase
{
	public tk2dSprite m_circleBaseSprite;

	public tk2dSprite m_lightSprite;

	public tk2dSprite m_spiralSprite;

	public ParticleSystem m_lightParticle;

	public ParticleSystem m_lightBurstParticle;

	public void SetActive(bool flag)
	{
		base.gameObject.SetActive(flag);
	}

	public void SetInProgress()
	{
		m_spiralSprite.gameObject.SetActive(true);
		m_circleBaseSprite.gameObject.SetActive(false);
		m_lightSprite.gameObject.SetActive(false);
		m_lightParticle.Stop();
	}

	public void SetAsComplete()
	{
		m_spiralSprite.gameObject.SetActive(false);
		m_circleBaseSprite.gameObject.SetActive(true);
		m_lightSprite.gameObject.SetActive(true);
		m_lightParticle.Play();
	}

	public void PlayLightBurstParticle()
	{
		m_lightBurstParticle.Play();
	}

	public IEnumerator SetNewAnimation()
	{
		SetInProgress();
		// Zeroed after SetInProgress enables the spiral, so it fades from transparent to opaque
		// over one second.
		m_spiralSprite.SetAlpha(0f);
		bool animationDone = false;
		DOTween.ToAlpha(() => m_spiralSprite.color, delegate(Color x)
		{
			m_spiralSprite.color = x;
		}, 1f, 1f).OnComplete(delegate
		{
			animationDone = true;
		});
		while (!animationDone)
		{
			yield return null;
		}
	}

	public IEnumerator SetCompleteAnimation()
	{
		SetAsComplete();
		// Stops the particle that SetAsComplete just started, so it plays again only after the
		// light has faded in.
		m_lightParticle.Stop();
		m_circleBaseSprite.SetAlpha(1f);
		m_lightSprite.SetAlpha(0f);
		m_lightSprite.transform.SetLocalScale(0f, 1f);
		bool animationDone = false;
		// This 0.9 s width tween ends before the 1 s fade, so waiting on the fade covers both.
		m_lightSprite.transform.DOScaleX(1f, 0.9f);
		DOTween.ToAlpha(() => m_lightSprite.color, delegate(Color x)
		{
			m_lightSprite.color = x;
		}, 1f, 1f).OnComplete(delegate
		{
			animationDone = true;
		});
		while (!animationDone)
		{
			yield return null;
		}
		m_lightParticle.Play();
	}
}
