/*
 * Plays a one-shot reveal of a relic reward. A caller stores the amount with SetAmount, then
 * Activate shows the object and starts the coroutine. The relic bounces in from zero scale, and
 * the coroutine then holds for as long as SetPause(true) is in effect. After that it swaps the
 * aura for sparks, spawns relic particles for the stored amount toward the menu panel, and hides
 * itself.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PrestigeRelicDiscoverUI : MonoBehaviour
{
	public tk2dSprite m_mainRelic;

	public ParticleSystem m_auraParticle;

	public ParticleSystem m_sparkParticle;

	private int m_amount;

	private bool m_pauseAnimation;

	public void Init()
	{
		base.gameObject.SetActive(false);
	}

	public void SetAmount(int relicAmount)
	{
		m_amount = relicAmount;
	}

	public void Activate()
	{
		base.gameObject.SetActive(true);
		StartCoroutine(PlayAnimation());
	}

	public void Deactivate()
	{
		base.gameObject.SetActive(false);
	}

	public void SetPause(bool flag)
	{
		m_pauseAnimation = flag;
	}

	private IEnumerator PlayAnimation()
	{
		// Set only by the tween's completion callback, so the first loop waits out the full
		// one-second bounce before the pause check runs.
		bool animationComplete = false;
		m_auraParticle.Play();
		TransformExtensions.SetLocalScale(m_mainRelic.transform, 0f, 0f);
		m_mainRelic.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBounce).OnComplete(delegate
		{
			animationComplete = true;
		});
		while (!animationComplete)
		{
			yield return null;
		}
		while (m_pauseAnimation)
		{
			yield return null;
		}
		m_auraParticle.Stop();
		m_sparkParticle.Play();
		ManagerBase<CurrencyManager>.Instance.CreateRelicParticle(m_amount, m_mainRelic.transform.position, ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform, true);
		Deactivate();
	}
}
