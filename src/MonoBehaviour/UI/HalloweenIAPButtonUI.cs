/*
 * Controls a hidden-at-start button that opens the Halloween purchase popup on the popup stack.
 * When shown, it pulses a glow sprite's alpha between 1 and 0.5 forever. If ShowWithGlow(true)
 * came before SetActive(true), the button sprite waits until the glow particle stops emitting.
 * m_isShowing mirrors the last flag given to SetActive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HalloweenIAPButtonUI : ButtonBase
{
	public tk2dBaseSprite m_buttonSprite;
	public tk2dBaseSprite m_glowSprite;
	public ParticleSystem m_glowParticle;

	public bool m_isShowing;
	bool m_showWithGlow;


	public override void Init()
	{
		base.Init();
		gameObject.SetActive(false);
	}

	public void ShowWithGlow(bool flag)
	{
		m_showWithGlow = flag;
	}

	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
		// Kept public so other code can read whether the button was last shown or hidden.
		m_isShowing = flag;
		if (flag)
		{
			if (m_showWithGlow)
			{
				m_buttonSprite.gameObject.SetActive(false);
				StartCoroutine(PlayGlowParticle());
			}
			else
			{
				m_buttonSprite.gameObject.SetActive(true);
			}
			StartCoroutine(PlayGlowingAnimation());
		}
	}

	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayHalloweenIAPPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();
		// The button sprite returns only after the particle system stops emitting.
		while (m_glowParticle.isEmitting)
		{
			yield return null;
		}
		m_buttonSprite.gameObject.SetActive(true);
	}

	IEnumerator PlayGlowingAnimation()
	{
		m_glowSprite.SetAlpha(1);
		float currAlpha = 1f;
		bool fadeOut = true;
		while (true)
		{

			//Fade Out Image's Alpha over Fade Out Time 
			float value = ((Time.deltaTime * 0.5f) / (1f));
			// Alpha moves 0.5 per second, so each leg between 1 and 0.5 lasts about one second.
			if (fadeOut)
			{
				currAlpha -= value;
				if (currAlpha < 0.5f)
				{
					currAlpha = 0.5f;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += value;
				if (currAlpha > 1f)
				{
					currAlpha = 1f;
					fadeOut = true;
				}
			}
			m_glowSprite.SetAlpha(currAlpha);
			yield return null;
		}
	}
}
