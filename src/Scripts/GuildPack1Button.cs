/*
 * Button for a limited-time guild pack offer. Init shows it only while the offer has started and
 * is neither bought nor expired, and SetActive can reveal it with a glow effect first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildPack1Button : ButtonBase
{
	public ReminderUIScript m_reminder;
	public ParticleSystem m_glowParticle;
	public tk2dBaseSprite m_buttonSprite;

	public bool m_isShowing = false;
	private bool m_showWithGlow;

	public override void Init()
	{
		base.Init();

		if (ManagerBase<ShopManager>.Instance.IsThisLimitedIAPStarted("GUILD_PACK1_2019"))
		{
			LimitedTimeIAP iap = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("GUILD_PACK1_2019");
			if (iap.m_bought || iap.IsTimeEnds)
			{
				m_reminder.DeactivateReminder();
				gameObject.SetActive(false);
			}
			else
			{
				m_reminder.ActivateReminder();
				gameObject.SetActive(true);
			}
		}
		else
		{ 
			m_reminder.DeactivateReminder();
			gameObject.SetActive(false);
		}
	}

	public void ShowWithGlow(bool flag)
	{
		// Only read by the next SetActive(true), so call this before it.
		m_showWithGlow = flag;
	}

	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
		// SetActive(false) only hides the object; the reminder is left as it was.
		m_isShowing = flag;

		if (flag)
		{
			if (m_showWithGlow)
			{
				// With glow, the button art stays hidden until the particle system stops emitting.
				m_buttonSprite.gameObject.SetActive(false);
				StartCoroutine(PlayGlowParticle());
			}
			else
			{
				m_buttonSprite.gameObject.SetActive(true);
			}

			m_reminder.ActivateReminder();
		}
	}

	public void OnClick()
	{
		m_reminder.DeactivateReminder();
		ManagerBase<StageManagerUI>.Instance.DisplayGuildPack1PopUp(StageManagerUI.POP_STYLE.Stack);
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
}
