/*
 * Event button that opens the main event popup. Init hides the button and its reminder. SetActive
 * shows it, can hide the sprite until a glow particle stops emitting, refreshes the reminder and
 * starts an endless alpha pulse. OnReceivePoint plays a single punch scale at a time, guarded by
 * the stored tween.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ThanksGivingButtonUI : ButtonBase
{
	public tk2dBaseSprite m_buttonSprite;
	
	public tk2dBaseSprite m_glowSprite;
	public ParticleSystem m_glowParticle;
	
	public ReminderUIScript m_reminder;
	
	private Tween m_punchShakeTween;

	/// <summary>
	/// Read by SetActive to decide whether the particle reveal plays.
	/// </summary>
	private bool m_showWithGlow;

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
			
			CheckReminder();
			StartCoroutine(PlayGlowingAnimation());
		}
	}
	
	public void CheckReminder()
	{
		EventMission mission;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtThanksGivingCollectStar, out mission))
		{
			if(mission != null)
			{
				EvtThanksGivingCollectStar thanksEvent = mission as EvtThanksGivingCollectStar;
				
				// Once all event dresses are bought, only the mini chest can trigger the reminder;
				// before that either claim does.
				if(thanksEvent.IsAllEvtDressPurchased)
				{
					if(thanksEvent.CanClaimMiniChest) 
						m_reminder.ActivateReminder();
					else
						m_reminder.DeactivateReminder();
				}
				else
				{
					if(thanksEvent.CanClaimMiniChest || thanksEvent.CanClaimEventDress)
						m_reminder.ActivateReminder();
					else
						m_reminder.DeactivateReminder();
				}
			}
		}
	}
	
	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingMainPopUp(StageManagerUI.POP_STYLE.Stack);
	}
	
	public void OnReceivePoint()
	{
		// A new punch starts only after the previous one completes and nulls the reference.
		if(m_punchShakeTween == null)
		{
			Vector3 punch = new Vector3(1.05f, 1.05f, 1f);
			m_punchShakeTween = transform.DOPunchScale(punch, 0.3f, 3, 1f).OnComplete(
				()=> m_punchShakeTween = null);
		}	
	}
	
	private IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();
		while(true)
		{
			// Checked each frame; once emission stops, the button sprite is revealed.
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
		// Endless loop: alpha moves 0.5 per second, so it falls from 1 to 0.5 in one second and
		// climbs back in the next. Unity stops the loop when the GameObject is deactivated.
		while(true)
		{
			float lerpValue = Time.deltaTime * 0.5f / 1f;
			if(fadeOut)
			{
				currAlpha -= lerpValue;
				if(currAlpha < 0.5f)
				{
					currAlpha = 0.5f;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += lerpValue;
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
