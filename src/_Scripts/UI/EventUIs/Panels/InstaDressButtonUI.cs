/*
 * Drives the event button: Init hides it, and SetActive(true) reveals it and starts an endless
 * glow pulse. With ShowWithGlow set, the button sprite stays hidden until the glow particle stops
 * emitting. Clicking opens the insta-dress screen, and receiving cam points plays a punch-scale.
 * The ShowWithGlow flag must be set before SetActive(true) to have any effect.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class InstaDressButtonUI : ButtonBase
{
	public tk2dBaseSprite m_buttonSprite;
	public tk2dBaseSprite m_glowSprite;
	public ParticleSystem m_glowParticle;
	public ReminderUIScript m_reminder;

	/// <summary>
	/// Non-null while a punch is playing, so repeated cam-point calls do not stack punches.
	/// </summary>
	private Tween m_punchShakeTween = null;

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

	public void  OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayInstaDressUI();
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

	public void OnReceiveCamPoint()
	{
		// Only a single punch runs at a time, and OnComplete clears the tween to allow the next
		// one.
		if (m_punchShakeTween == null)
		{
			m_punchShakeTween = transform.DOPunchScale(new Vector3(1.05f, 1.05f, 1f), 0.3f, 3, 1f).OnComplete(() =>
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
			// The button sprite reappears only once the particle stops emitting, so it is not
			// hidden for good.
			if (!m_glowParticle.isEmitting)
			{
				break;
			}
			yield return null;
		}

		m_buttonSprite.gameObject.SetActive(true);
		yield break;
	}

	IEnumerator PlayGlowingAnimation()
	{
		m_glowSprite.SetAlpha(1.0f);
		float currAlpha = 1.0f;
		float before = 1.0f;
		float target = 0.5f;
		bool fadeOut = true;

		while (true)
		{
			// Alpha moves 0.5 per second, so each leg between 1.0 and 0.5 takes about one second.
			float change = (Time.deltaTime * 0.5f) / 1.0f;

			if (fadeOut)
			{
				currAlpha -= change;

				if (currAlpha < target)
				{
					currAlpha = target;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += change;

				if (currAlpha > before)
				{
					currAlpha = before;
					fadeOut = true;
				}
			}

			m_glowSprite.SetAlpha(currAlpha);

			yield return null;
		}
	}
}
