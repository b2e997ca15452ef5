/*
 * Controls a button that starts hidden. When shown, it pulses a glow sprite's alpha forever and
 * sets its reminder from the pumpkin-collection event mission. A click opens the pumpkin popup on
 * the popup stack. If ShowWithGlow(true) was called before SetActive(true), the button sprite
 * stays hidden until the glow particle stops emitting. OnReceivePumpkin plays a short scale punch,
 * and extra calls during a punch are ignored.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class HalloweenButtonUI : ButtonBase
{
	public tk2dBaseSprite m_buttonSprite;
	public tk2dBaseSprite m_glowSprite;
	public ParticleSystem m_glowParticle;
	public ReminderUIScript m_reminder;

	/// <summary>
	/// Holds the running punch tween, or null when idle. OnReceivePumpkin uses it to tell whether a
	/// punch is already playing.
	/// </summary>
	Tween m_punchShakeTween;

	/// <summary>
	/// Read only when SetActive(true) runs, so it must be set beforehand to take effect.
	/// </summary>
	bool m_showWithGlow;


	public override void Init()
	{
		base.Init();
		gameObject.SetActive(false);
		m_reminder.gameObject.SetActive(false);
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
			// With glow, the button sprite is hidden first and PlayGlowParticle turns it back on
			// once emission ends.
			if (m_showWithGlow)
			{
				m_buttonSprite.gameObject.SetActive(false);
				StartCoroutine(PlayGlowParticle());
			}
			else
			{
				m_buttonSprite.gameObject.SetActive(true);
			}
			CheckReminder();
			StartCoroutine(PlayGlowingAnimation());
		}
	}

	public void CheckReminder()
	{
		EventMission mission = null;
		// If the mission is not found, the reminder keeps whatever state it already had.
		if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out mission ) && mission != null)
		{
			var cpMission = mission as EvtHalloweenCollectPumpkin;
			// The reminder shows only when the mission is complete and its current reward type has
			// not reached End.
			if ( cpMission.MissionComplete && cpMission.m_currRewardType != EvtHalloweenCollectPumpkin.REWARD_TYPE.End)
			{
				m_reminder.ActivateReminder();
			}else
			{
				m_reminder.DeactivateReminder();
			}
		}
	}
	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayHalloweenCollectPumpkinPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	public void OnReceivePumpkin()
	{
		// New calls are ignored until the current punch completes and its OnComplete clears the
		// field, so punches never overlap on the transform.
		if (m_punchShakeTween == null)
		{
			var punchScale = new Vector3(1.05f, 1.05f, 1);
			m_punchShakeTween = transform.DOPunchScale(punchScale, 0.3f, 3).OnComplete( () => {
				m_punchShakeTween = null;
			});
		}
	}

	IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();
		// The button sprite is re-enabled only after the particle system stops emitting, not when
		// it is first played.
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
			// Alpha moves by half of deltaTime per frame, which is 0.5 per second. Each leg
			// between 1 and 0.5 therefore takes about one second and a full pulse about two. At 60
			// fps each step is about 0.0083.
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
