/*
 * Full-screen fade for scene transitions. PlayTransition moves the overlay to the chosen camera,
 * turns on the blocker collider, and runs a coroutine that steps the sprite alpha toward 0 (open)
 * or 1 (close), then calls the completion callback. Only one routine runs at a time: a call made
 * during a fade just replaces the direction, position and callback, and its delay is ignored.
 */
using System.Collections;
using UnityEngine;

public class SceneTransitionOverlay : MonoBehaviour
{
	public tk2dSprite m_overlaySprite;
	public Collider m_blockerCollider;
	public float m_animDuration = 1f;

	Coroutine m_playTransitionRoutine;
	Callback m_completeCallback;
	bool m_open;

	public void Init()
	{
		gameObject.SetActive( true );

		m_blockerCollider.enabled = false;

		m_overlaySprite.SetAlpha( 0f );

		SetTransitionPosition( MainCameraSystem.CurrCamType );
	}

	public void PlayTransition( bool open, MainCameraSystem.CAMERA_TYPE camType, float delay = 0f, Callback completeCallback = null )
	{
		m_open = open;
		// The callback is cleared on every call, so a call without one drops any callback from an
		// earlier call.
		m_completeCallback = null;

		m_blockerCollider.enabled = true;

		if( completeCallback != null )
		{
			m_completeCallback = completeCallback;
		}

		SetTransitionPosition( camType );

		if( m_playTransitionRoutine == null )
		{
			m_playTransitionRoutine = StartCoroutine( PlayTransitionRoutine( delay ) );
		}
	}

	void SetTransitionPosition( MainCameraSystem.CAMERA_TYPE camType )
	{
		if( camType == MainCameraSystem.CAMERA_TYPE.Main )
		{
			transform.SetPositionXY( MainCameraSystem.MainCamera.transform.position.x, MainCameraSystem.MainCamera.transform.position.y );
		}	
		else if( camType == MainCameraSystem.CAMERA_TYPE.GuildBoss )
		{
			transform.SetPositionXY( MainCameraSystem.GuildBossCamera.transform.position.x, MainCameraSystem.GuildBossCamera.transform.position.y );
		}
	}

	IEnumerator PlayTransitionRoutine( float delay = 0f )
	{
		yield return new WaitForSeconds( delay );

		// Starting from the current alpha lets a reversed fade continue from where it is; a zero
		// duration is replaced with 1 so the division below never divides by zero.
		float alpha = m_overlaySprite.color.a;

		if( m_animDuration == 0f )
		{
			m_animDuration = 1f;
		}

		while( true )
		{
			// Each frame moves alpha by deltaTime / duration. With a 1 s duration at 60 fps that
			// is about 0.0167, so a full fade takes about 60 frames.
			float val = Time.deltaTime / m_animDuration;
			if( m_open )
			{
				alpha -= val;

				if( alpha < 0f )
				{
					alpha = 0f;
					// Only a finished open fade disables the blocker; a close fade leaves input
					// blocked.
					m_blockerCollider.enabled = false;

					m_overlaySprite.SetAlpha( alpha );

					break;
				}

				m_overlaySprite.SetAlpha( alpha );
			}
			else
			{
				alpha += val;

				if( alpha > 1f )
				{	
					alpha = 1f;
					m_overlaySprite.SetAlpha( alpha );
					break;
				}

				m_overlaySprite.SetAlpha( alpha );
			}

			yield return null;
		}

		m_playTransitionRoutine = null;

		if( m_completeCallback != null )
		{
			m_completeCallback();
		}
	}
			
}
