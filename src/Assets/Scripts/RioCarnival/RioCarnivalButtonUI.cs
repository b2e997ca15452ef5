/*
 * Drives the event's on-screen button: it starts hidden, can reveal itself behind a glow particle
 * burst, pulses a glow sprite's alpha for as long as it stays active, punch-scales when points
 * arrive, and opens the event's main pop-up on click. ShowWithGlow has to be called before
 * SetActive(true), because SetActive reads the flag to pick how the button appears.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class RioCarnivalButtonUI : ButtonBase 
{
	#region Properties
	public tk2dBaseSprite	m_buttonSprite;
	public tk2dBaseSprite	m_glowSprite;
	
	public ParticleSystem	m_glowParticle;
	#endregion

	#region Variables
	private Tween 			m_punchShakeTween 		= null;
	#endregion

	#region Internal Variables
	private bool			m_showWithGlow			= false;
	#endregion

	#region Required Implementation
	public override void Init()
	{
		base.Init();

		gameObject.SetActive(false);
	}
	#endregion

	public void ShowWithGlow(bool flag)
	{
		m_showWithGlow = flag;
	}

	public void SetActive(bool flag)
	{
		// Deactivating the GameObject also stops both coroutines, so each SetActive(true) starts
		// fresh ones instead of stacking on old ones.
		gameObject.SetActive(flag);
		if (flag)
		{
			// Show Button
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
		ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalMainPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	public void OnReceivePoint()
	{
		// The null check keeps overlapping punches from stacking; the completion callback clears
		// the field so the next point can punch again.
		if (m_punchShakeTween == null)
		{
			Vector3 targetShakeSize = new Vector3(1.05f, 1.05f, 1);
            m_punchShakeTween = transform.DOPunchScale(targetShakeSize, 0.3f, 3)
            .OnComplete(() =>
            {
            	m_punchShakeTween = null;
            });
		}
	}

	IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();
		
		while (true)
		{
			if (m_glowParticle.isEmitting == false)
				break;

			yield return null;
		}

		m_buttonSprite.gameObject.SetActive(true);
	}

	IEnumerator PlayGlowingAnimation()
	{
		m_glowSprite.SetAlpha(1);

		float currAlpha = 1;
		bool fadeOut = true;

		while (true)
		{
			float targetAlpha = 0.5f;
			// Alpha moves 0.5 per second between 0.5 and 1, so each half of the pulse takes one
			// second; at 60 fps one frame changes it by about 0.0083.
			float alphaChange = Time.deltaTime*0.5f/1f;
			if (fadeOut)
			{
				currAlpha -= alphaChange;
				if (currAlpha < targetAlpha)
				{
					currAlpha = targetAlpha;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += alphaChange;
				if (currAlpha > 1)
				{
					currAlpha = 1;
					fadeOut = true;
				}
			}

			m_glowSprite.SetAlpha(currAlpha);

			yield return null;
		}
	}
}
