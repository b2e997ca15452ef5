/*
 * Plays a short reveal after the cookie token's level goes up. Init destroys the object when the
 * event is not active; otherwise it caches the event mission. Open starts AnimRewardRoutine, which
 * fades in the overlay, then shakes the token, plays particles and a sound while the level text
 * changes from the old level to the new one, and finally fades in the reward text. While
 * m_isAnimating is true, both Close and OnClick refuse to dismiss the pop-up.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ChristmasTokenUpgDiscoverPopUp : PopUpBase
{
	public Transform m_tokenTrans;

	public tk2dTextMesh m_levelTxt;
	public tk2dTextMesh m_receiveTxt;
	public tk2dBaseSprite m_overlay;
	
	public ParticleSystem m_levelUpParticle;

	private EvtChristmasCollectCookie m_eventMission;
	private bool m_isAnimating;

	public override void Init()
	{
		if( MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2020") == false )
		{
			Destroy(gameObject);
			return;
		}
	
		EventMission eventMission = null;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
		{
			m_eventMission = eventMission as EvtChristmasCollectCookie;
		}

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		gameObject.SetActive(true);
		StartCoroutine(AnimRewardRoutine());
	}

	public override void Focus()
	{
	}

	public override bool Close()
	{
		// Returning false tells the caller the pop-up did not close, because the reveal is still
		// playing.
		if(m_isAnimating)
		{
			return false;
		}

		gameObject.SetActive(false);
		
		return true;
	}

	public void OnClick()
	{
		if(m_isAnimating == true)
		{
			return;
		}

		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	private IEnumerator AnimRewardRoutine()
	{
		m_isAnimating = true;

		m_overlay.SetAlpha(0);
		m_receiveTxt.SetAlpha(0);
		
		// Expects m_tokenLevel to already hold the new level, so one less is the level shown
		// before the shake.
		int beforeLvl = m_eventMission.m_tokenLevel - 1;

		m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", LangSection.Game), beforeLvl);
		m_receiveTxt.text = string.Format(Language.Get("event_christmas_currency_lvl", LangSection.Events), m_eventMission.GetTokenAmount(m_eventMission.m_tokenLevel));
		
		// The steps take 0.5+0.3, then 0.3+0.2, then 1 second, for 2.3 seconds in all before the
		// pop-up can be dismissed.
		float animTime = 0.5f;
		DOTween.ToAlpha(()=>m_overlay.color, x=>m_overlay.color = x, 1, animTime);
		yield return new WaitForSeconds(animTime + 0.3f);
		
		animTime = 0.3f;
		m_tokenTrans.DOPunchPosition(new Vector3(0,0.1f,0), animTime, 1, 0.1f);
		m_levelUpParticle.Play();
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);
		
		m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", LangSection.Game), m_eventMission.m_tokenLevel);
		
		yield return new WaitForSeconds(animTime + 0.2f);
		
		animTime = 1;
		DOTween.ToAlpha(()=>m_receiveTxt.color, x=>m_receiveTxt.color = x, 1, animTime);
		
		yield return new WaitForSeconds(animTime);

		m_isAnimating = false;
	}
}
