/*
 * Overlay that pops a cookie in, waits for a tap, then flies the cookie to the position the left
 * panel reports for the Christmas button. Open sets the Intro state and runs OpenAnimation, which
 * moves to Click once the pop-in and a one-second pause finish. OnClickPanel only advances Click
 * to End, so taps during the pop-in are ignored. On End the overlay and text fade, the cookie
 * shrinks and then travels a curved path. When the path completes, the Christmas and IAP buttons
 * appear and the overlay closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ChristmasIntroOverlay : OverlayBase 
{
	public enum STATE
	{
		Intro,
		Click,
		End,
	}

	public ParticleSystem m_particle;
	public ParticleSystem m_packetParticle;

	public tk2dBaseSprite m_overlaySprite;
	public tk2dBaseSprite m_cookieSprite;
	public tk2dTextMesh m_cookieTxt;

	private STATE m_currState;
	private EvtChristmasCollectCookie m_eventMission;

    public override void Init()
	{
        if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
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
		m_currState = STATE.Intro;

		gameObject.SetActive(true);
		StartCoroutine(OpenAnimation());
	}

	public override void Close()
	{
		gameObject.SetActive(false);
	}

	public void OnClickPanel()
	{
		if(m_currState == STATE.Click)
			m_currState = STATE.End;
	}

	private IEnumerator OpenAnimation()
	{
		bool complete = false;

		m_particle.Play(true);

		m_cookieTxt.SetAlpha(0);
		DOTween.ToAlpha(() => m_cookieTxt.color, x => m_cookieTxt.color = x, 1, 1);

		m_cookieSprite.transform.SetLocalScale(0, 0);
		m_cookieSprite.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack).OnComplete(() =>
			{
				complete = true;
			});

		// The scale tween sets complete when it finishes. The text fade runs alongside it for the
		// same one second and is not awaited.
		while(!complete)
			yield return null;

		yield return new WaitForSeconds(1);
		m_currState = STATE.Click;

		while(true)
		{
			if(m_currState == STATE.End)
				break;

			yield return null;
		}

		DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0, 1);
		DOTween.ToAlpha(() => m_cookieTxt.color, x => m_cookieTxt.color = x, 0, 1);

		m_particle.Stop();
		// The flag is reused for the shrink tween.
		complete = false;

		Vector3 newScale = new Vector3(0.3f, 0.3f, 1);
		m_packetParticle.Play();
		m_cookieSprite.transform.DOScale(newScale, 0.5f)
			.SetEase(Ease.OutBack).OnComplete(() =>
			{
				complete = true;
			});

		while(!complete)
			yield return null;

		
		Vector3[] travelPath = new Vector3[3];

		Vector3 startPoint = m_cookieSprite.transform.position;
		startPoint.z = m_cookieSprite.transform.position.z;

		// The midpoint sits 2 units left of and 1 below the start, so the Catmull-Rom curve bows
		// down and left before bending to the end point. For example, a start at (1, 2) gives a
		// midpoint at (-1, 1).
		Vector3 midPoint = startPoint;
		midPoint.x -= 2f;
		midPoint.y -= 1f;

		GameObject button = ManagerBase<StageManagerUI>.Instance.m_christmasButtonUI.gameObject;
		Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(button);
		endPoint.z = m_cookieSprite.transform.position.z;

		travelPath[0] = startPoint;
		travelPath[1] = midPoint;
		travelPath[2] = endPoint;

		m_cookieSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InSine).OnComplete(()=>
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
			m_cookieSprite.gameObject.SetActive(false);
			ManagerBase<StageManagerUI>.Instance.DisplayChristmasButtonUI(true, true);
			ManagerBase<StageManagerUI>.Instance.DisplayChristmasIAPButtonUI(true, true);
			ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
		});
	}
}
