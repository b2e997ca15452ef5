/*
 * Drives the event button on the stage. When it is shown it can first play a glow particle and
 * then reveal the sprite, and it pulses the glow's alpha for as long as it stays active. Clicking
 * it stacks the main event pop-up. Scale punches on points are limited to one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MayCovidButtonUI : ButtonBase 
{
	public tk2dBaseSprite				m_buttonSprite;
	public tk2dBaseSprite				m_glowSprite;
	public ParticleSystem 				m_glowParticle;
	public ReminderUIScript				m_reminder;

	/// <summary>
	/// This is non-null while a punch plays. OnReceivePoint skips new punches until OnComplete
	/// clears it, so punches never stack.
	/// </summary>
	Tween 								m_punchShakeTween;
	bool 								m_showWithGlow;
	EvtMayCovidCollectHearts 			m_evtMission;

	#region Implementation
	public override void Init ()
	{
        base.Init();
		this.gameObject.SetActive(false);
		m_reminder.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only read by the next SetActive(true) call.
	/// </summary>
	public void ShowWithGlow(bool flag)
	{
		m_showWithGlow = flag;
	}

	public void SetActive(bool flag)
	{
		this.gameObject.SetActive(flag);

		if (flag)
		{
			// With glow, the button sprite stays hidden until the particle stops emitting.
			if (m_showWithGlow)
			{
				m_buttonSprite.gameObject.SetActive(false);
				StartCoroutine(PlayGlowParticle());
			}
			else
			{
				m_buttonSprite.gameObject.SetActive(true);
			}

			// Each activation starts a new pulse coroutine. Deactivating the GameObject stops its
			// coroutines.
			StartCoroutine(PlayGlowingAnimation());
		}
	}

    public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayMayCovidMainPopUp(StageManagerUI.POP_STYLE.Stack);
	}
	
	public void ActivateReminder(bool activate)
	{
		if (activate)
		{
			m_reminder.ActivateReminder();
		}
		else
		{
			m_reminder.DeactivateReminder();
		}
	}

	public void OnReceivePoint()
	{
		if (m_punchShakeTween == null)
		{
			var punchTarget = new Vector3(1.05f, 1.05f, 1);

			m_punchShakeTween = transform.DOPunchScale(punchTarget, 0.3f, 3, 1f)
				.OnComplete(() =>
				{
					m_punchShakeTween = null;
				});
		}
	}

	IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();

		while(true)
		{
			if (!m_glowParticle.isEmitting)
				break;

			yield return null;
		}

		m_buttonSprite.gameObject.SetActive(true);
	}

	IEnumerator PlayGlowingAnimation()
	{
		const float FADE_DURATION = 1f;
		const float MIN_ALPHA = 0.5f;
		const float MAX_ALPHA = 1f;

		m_glowSprite.SetAlpha(1f);

		float currAlpha = 1f;
		bool fadeOut = true;

        while (true)
        {
			// Moves alpha across the 0.5 range in one second. At 60 fps that is about 0.0083 per
			// frame, so one fade out and back in takes about two seconds.
			float updateValue = (Time.deltaTime * (MAX_ALPHA - MIN_ALPHA)) / FADE_DURATION;
			if (fadeOut)
			{
				currAlpha -= updateValue;
				if (currAlpha < MIN_ALPHA)
				{
					currAlpha = MIN_ALPHA;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += updateValue;
				if (currAlpha > MAX_ALPHA)
				{
					currAlpha = MAX_ALPHA;
					fadeOut = true;
				}
			}

			m_glowSprite.SetAlpha(currAlpha);

            yield return null;
        }
    }
	#endregion
}
