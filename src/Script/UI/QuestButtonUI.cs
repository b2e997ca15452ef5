/*
 * Quest-map entry button that opens the quest map on click. When ShowWithGlow(true) was set before
 * SetActive(true), the sprite stays hidden until the glow particle stops emitting.
 */
using System.Collections;
using UnityEngine;

public class QuestButtonUI : ButtonBase
{
	public tk2dSprite m_buttonSprite;

	public ParticleSystem m_glowParticle;

	private bool m_showWithGlow;

	public override void Init()
	{
		base.Init();
	}

	public void SetActive(bool flag)
	{
		base.gameObject.SetActive(flag);
		if (!flag)
		{
			return;
		}
		if (m_showWithGlow)
		{
			m_buttonSprite.gameObject.SetActive(false);
			StartCoroutine(PlayGlowParticle());
		}
		else
		{
			m_buttonSprite.gameObject.SetActive(true);
		}
	}

	public void ShowWithGlow(bool flag)
	{
		m_showWithGlow = flag;
	}

	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayQuestMapUI();
	}

	private IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();
		// Checked once per frame; a glow system that keeps emitting keeps the sprite hidden.
		while (m_glowParticle.isEmitting)
		{
			yield return null;
		}
		m_buttonSprite.gameObject.SetActive(true);
	}
}
