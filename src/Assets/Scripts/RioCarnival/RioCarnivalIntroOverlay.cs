/*
 * Plays the event's intro overlay: fireworks go off and a feather grows in, then the overlay waits
 * for a tap. After the tap the feather shrinks and flies to where the event button will appear,
 * both event buttons are shown, and the overlay closes itself. A three-value state gates the tap,
 * and the event mission supplies the firework particles.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class RioCarnivalIntroOverlay : OverlayBase 
{
	#region Properties
	public ParticleSystem m_particle;
	public ParticleSystem m_featherParticle;
	public tk2dBaseSprite m_overlaySprite;
	public tk2dBaseSprite m_featherSprite;
	public tk2dTextMesh m_featherTxt;
	#endregion

	public enum STATE
	{
		Intro,
		Click,
		End
	}

	/// <summary>
	/// Open sets Intro, the animation sets Click once the feather has settled, and a tap during
	/// Click sets End, which lets the animation continue.
	/// </summary>
	STATE m_currState;
	EvtRioCarnival m_eventMission;

	#region Init Functions
	public override void Init()
	{
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019") == false)
		{
			Destroy(gameObject);
			return;
		}

		EventMission eventMission;
		bool result = ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out eventMission);
		
		if (result == true)
		{
			m_eventMission 	= eventMission as EvtRioCarnival;
		}

		gameObject.SetActive(false);
	}
	#endregion

	#region Open & Close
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
	#endregion
	
	#region Button Function
	public void OnClickPanel()
	{
		// Taps during the intro are ignored, because only the Click state advances.
		if (m_currState == STATE.Click)
		{
			m_currState = STATE.End;
		}
	}
	#endregion
	
	#region Coroutine
	IEnumerator OpenAnimation()
	{
		bool complete = false;
		m_particle.Play(true);
		m_featherTxt.SetAlpha(0);

		StartCoroutine(FireworkRoutine());

		DOTween.ToAlpha(() => m_featherTxt.color, x => m_featherTxt.color = x, 1f, 1f);

		m_featherSprite.transform.SetLocalScale(0,0);
		m_featherSprite.transform.DOScale(Vector3.one, 1f)
		.SetEase(Ease.OutBack)
		.OnComplete(() =>
		{
			complete = true;
		});

		while (complete == false)
		{
			yield return null;
		}

		// The feather holds for one second after growing before taps count.
		yield return new WaitForSeconds(1);
		
		m_currState = STATE.Click;
		while (true)
		{
			if (m_currState == STATE.End)
			{
				break;
			}

			yield return null;
		}

		// Move feather
		DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0f, 1f);
		DOTween.ToAlpha(() => m_featherTxt.color, x => m_featherTxt.color = x, 0f, 1f);
		
		m_particle.Stop();
		complete = false;
		
		Vector3 newScale = new Vector3(0.3f,0.3f,1);
		m_featherParticle.Play();
		
		m_featherSprite.transform.DOScale(newScale, 0.5f)
		.SetEase(Ease.OutBack)
		.OnComplete(() =>
		{
			complete = true;
		});

		while (complete == false)
		{
			yield return null;
		}

		Vector3[] travelPath = new Vector3[3];
		Vector3 startPoint = m_featherSprite.transform.position;
		startPoint.z = m_featherSprite.transform.position.z;
		
		Vector3 midPoint = startPoint;
		// The midpoint sits 2 units left of and 1 unit below the start, so the Catmull-Rom path
		// bends on its way to the end point.
		midPoint.x -= 2;
		midPoint.y -= 1;
		
		GameObject button = ManagerBase<StageManagerUI>.Instance.m_rioCarnivalButtonUI.gameObject;
		// The end point is the position the left panel returns for the event button, with z kept
		// at the feather's depth.
		Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(button);
		endPoint.z = m_featherSprite.transform.position.z;
		
		travelPath[0] = startPoint;
		travelPath[1] = midPoint;
		travelPath[2] = endPoint;
		
		m_featherSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10)
		.SetEase(Ease.InSine)
		.OnComplete(()=>
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
			
			m_featherSprite.gameObject.SetActive(false);

			// The overlay closes only from this callback, after both event buttons are displayed.
			ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalButtonUI(true, true);
			ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalIAPButtonUI(true, true);
			ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
		});
	}

	IEnumerator FireworkRoutine()
	{
		float spreadDist 		= 2.0f;

		// Eight bursts fire 0.2 s apart, about 1.6 s in all, each spawned 2 units from the
		// particle at a random whole-degree angle from 0 to 359; at 90 degrees a burst lands 2
		// units straight above.
		for (int i=0; i<8; i++)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_ROCKET_BURST);
			Vector3 pos = m_particle.transform.position;
			float randAngle = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
			pos.x += Mathf.Cos(randAngle) * spreadDist;
			pos.y += Mathf.Sin(randAngle) * spreadDist;

			RioFireworkParticle particle = m_eventMission.SpawnFireworkParticle();
			particle.transform.position = pos;

			yield return new WaitForSeconds(0.2f);
		}
	}
	#endregion
}
