/*
 * A button that opens the event purchase popup; it stays hidden after Init until SetActive(true)
 * shows it. ShowWithGlow must be called before SetActive to take effect. With the flag set, the
 * button sprite stays hidden until the glow particle stops emitting. Every show also starts an
 * endless alpha pulse on the glow sprite.
 */
using System.Collections;
using UnityEngine;

public class EvmevanDayIAPButtonUI : ButtonBase
{
	public tk2dBaseSprite m_buttonSprite;
	public tk2dBaseSprite m_glowSprite;
	public ParticleSystem m_glowParticle;

	//cache
	public bool m_isShowing = false;
	private bool m_showWithGlow = false;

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

		// Deactivating the object stops its coroutines, so each later show starts both routines
		// afresh.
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
		ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayIAPPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	private IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();

		while (true)
		{
			// Polls every frame and reveals the sprite once emission ends.
			if (!m_glowParticle.isEmitting) break;

			yield return null;
		}

		m_buttonSprite.gameObject.SetActive(true);
	}

	private IEnumerator PlayGlowingAnimation()
	{
		m_glowSprite.SetAlpha(1f);
		float currAlpha = 1f;
		bool fadeOut = true; //low -> hi -> low -> hi ....
		float animTime = 1f;

		while (true)
		{
			// Alpha moves 0.5 per animTime. Going from 1 down to 0.5 takes one second, so a full
			// pulse takes about two.
			float add = (Time.deltaTime * 0.5f / animTime);
			if (fadeOut) //fade out
			{
				currAlpha -= add;
				if (currAlpha < 0.5f)
				{
					currAlpha = 0.5f;
					fadeOut = false;
				}
			}
			else //fade in
			{
				currAlpha += add;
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
