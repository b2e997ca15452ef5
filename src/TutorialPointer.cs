using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TutorialPointer : MonoBehaviour
{
	public tk2dSpriteData m_arrowSpriteData;
	public tk2dSpriteData m_fingerSpriteData;
	
	public float m_distanceFromTarget = 0.3f;
	public float m_bounceTime = 0.3f;
	
	public Vector3 m_target;
	
	/// <summary>
	/// Both tweens loop forever (-1 loops). They are kept here so Deactivate can kill them.
	/// </summary>
	public Tween m_pointingTween;
	public Tween m_alphaTween;
	
	public tk2dSprite m_pointerSprite;
	
	public enum SPRITE_TYPE
	{
		Arrow,
		Finger,
	}
	
	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Puts the pointer m_distanceFromTarget above or below the target, turned 180 degrees when
	/// above. It then moves onto the target and back forever, each leg taking m_bounceTime. For
	/// example, target (1,2) from above with distance 0.3 starts at (1,2.3) and bounces down to
	/// (1,2). Only the Finger sprite sets the bubble.
	/// </summary>
	public void Point(Vector3 target, bool pointFromAbove,SPRITE_TYPE type, bool setBubble = true)
	{
		gameObject.SetActive(true);
		
		// Restores full opacity, since Drag's looping fade may have left the sprite partly
		// transparent.
		m_pointerSprite.SetAlpha(1);
		
		m_target = target;
		// Depth is forced to -790 whatever z the caller passes.
		m_target.z = -790f;
		
		if(type == SPRITE_TYPE.Arrow)
		{
			m_pointerSprite.SetSprite(m_arrowSpriteData.SpriteName);
		}
		else if(type == SPRITE_TYPE.Finger)
		{
			m_pointerSprite.SetSprite(m_fingerSpriteData.SpriteName);
			
			TutorialManager.Instance.SetBubble(m_target,setBubble);
		}
		
		if(pointFromAbove)
		{
			transform.position = m_target + Vector3.up * m_distanceFromTarget;
			transform.eulerAngles = new Vector3(0,0,180);
		}
		else
		{
			transform.position = m_target + Vector3.down * m_distanceFromTarget;
			transform.eulerAngles = new Vector3(0,0,0);
		}
		
		m_pointingTween = transform.DOMove(m_target, m_bounceTime).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.InSine);
	}
	
	/// <summary>
	/// Same bounce as the overload above, but it always uses the finger sprite and always passes
	/// setBubble to the manager.
	/// </summary>
	public void Point(Vector3 target, bool pointFromAbove = true, bool setBubble = true)
	{
		gameObject.SetActive(true);
		
		m_pointerSprite.SetAlpha(1);
		
		m_target = target;
		m_target.z = -790f;

		m_pointerSprite.SetSprite(m_fingerSpriteData.SpriteName);
		
		TutorialManager.Instance.SetBubble(m_target,setBubble);
		
		if(pointFromAbove)
		{
			transform.position = m_target + Vector3.up * m_distanceFromTarget;
			transform.eulerAngles = new Vector3(0,0,180);
		}
		else
		{
			transform.position = m_target + Vector3.down * m_distanceFromTarget;
			transform.eulerAngles = new Vector3(0,0,0);
		}
		
		m_pointingTween = transform.DOMove(m_target, m_bounceTime).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.InSine);
	}
	
	/// <summary>
	/// Follows a moving transform without any tween. Each frame the coroutine copies the target's
	/// full position, including its z, so the -790 depth in m_target is not applied to the pointer.
	/// </summary>
	public void Track(Transform target, bool pointFromAbove)
	{
		gameObject.SetActive(true);
		
		m_pointerSprite.SetAlpha(1);
		
		m_target = target.position;
		m_target.z = -790f;
		
		m_pointerSprite.SetSprite(m_fingerSpriteData.SpriteName);
		
		if(pointFromAbove)
		{
			transform.eulerAngles = new Vector3(0,0,180);
		}
		else
		{
			transform.eulerAngles = new Vector3(0,0,0);
		}
		
		StartCoroutine(TrackRoutine(target));
	}
	
	/// <summary>
	/// Starts the pointer on the target, tilted 120 degrees when from above. It moves linearly to
	/// endPoint over 1.8s while fading from opaque to clear over the same 1.8s. Both tweens restart
	/// together, so each swipe fades out and reappears at the start.
	/// </summary>
	public void Drag(Vector3 target, Vector3 endPoint, bool pointFromAbove)
	{
		gameObject.SetActive(true);
		
		m_pointerSprite.SetAlpha(1);
		
		m_target = target;
		m_target.z = -790f;
		
		m_pointerSprite.SetSprite(m_fingerSpriteData.SpriteName);
		
		
		if(pointFromAbove)
		{
			transform.position = m_target;
			transform.eulerAngles = new Vector3(0,0,120);
		}
		else
		{
			transform.position = m_target;
			transform.eulerAngles = new Vector3(0,0,0);
		}
		
		
		// With no loop type given, each loop restarts from the start point rather than reversing.
		m_pointingTween = transform.DOMove(endPoint, 1.8f).SetLoops(-1).SetEase(Ease.Linear);
		
		m_alphaTween= DOTween.ToAlpha(() => m_pointerSprite.color, x => m_pointerSprite.color = x, 0,1.8f).SetLoops(-1).SetEase(Ease.OutSine);
	}
	
	/// <summary>
	/// Killing the tweens first stops them from driving the transform or colour. Nulling them makes
	/// repeated calls skip the kill.
	/// </summary>
	public void Deactivate()
	{		
		if(m_pointingTween != null)	
		{
			m_pointingTween.Kill();
			m_pointingTween = null;
		}
			
		if(m_alphaTween != null)		
		{
			m_alphaTween.Kill();
			m_alphaTween = null;
		} 
		
		gameObject.SetActive(false);
		
		TutorialManager.Instance.SetBubble(Vector3.zero,false);
	}
	
	/// <summary>
	/// The loop never ends by itself. Unity stops it when Deactivate turns the GameObject off.
	/// </summary>
	private IEnumerator TrackRoutine(Transform trackObj)
	{
		while(true)
		{
			transform.position = trackObj.position;
			
			yield return null;
		}
	}
}
