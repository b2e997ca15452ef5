/*
 * Button that opens the Christmas IAP pop-up stacked on top, pulsing a glow sprite while visible.
 * ShowWithGlow only records a flag, so it must be called before SetActive(true) for that showing
 * to play the particle. While the particle plays, the button sprite stays hidden until emission
 * ends.
 */
using System.Collections;
using UnityEngine;

public class ChristmasIAPButtonUI : ButtonBase 
{
	public tk2dBaseSprite m_buttonSprite;
	public tk2dBaseSprite m_glowSprite;

	public ParticleSystem m_glowParticle;

	public bool m_isShowing;

	private bool m_showWithGlow;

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
		m_isShowing = flag;

		if(flag)
		{
			if(m_showWithGlow)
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
		ManagerBase<StageManagerUI>.Instance.DisplayChristmasIAPPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	private IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();
		while(true)
		{
			if(!m_glowParticle.isEmitting)
				break;
			
			yield return null;
		}

		m_buttonSprite.gameObject.SetActive(true);
	}

	private IEnumerator PlayGlowingAnimation()
	{
		m_glowSprite.SetAlpha(1);

		float currAlpha = 1;
		bool fadeOut = true;
		while(true)
		{
			// Alpha moves 0.5 per second, so going from 1 to 0.5 takes about a second and a full
			// pulse about two; the clamps reverse direction at each bound.
			float dT = (Time.deltaTime*0.5f) / 1;
			if(fadeOut)
			{
				currAlpha -= dT;
				if(currAlpha < 0.5f)
				{
					currAlpha = 0.5f;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += dT;
				if(currAlpha > 1)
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
