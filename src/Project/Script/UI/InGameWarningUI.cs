/*
 * Shows a text warning that fades in, holds, fades out and then deactivates its own GameObject.
 * Init hides the object at zero alpha. Display starts one FadeRoutine and ignores further calls
 * while that routine's handle is set. The routine clears the handle before hiding the object, so
 * the next Display works again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameWarningUI : MonoBehaviour 
{
	public tk2dTextMesh m_warningTxt = null;
	
	private Coroutine m_fadeRoutine = null;
	
	public float m_fadeInTime = 1.0f;
	public float m_fadeOutTime = 1.0f;

	public float m_stayTime = 1.0f;
	
	public void Init()
	{
		gameObject.SetActive(false);

		m_warningTxt.SetAlpha(0.0f);
	}
	
	public void Display(string text)
	{
		if(m_fadeRoutine != null)
		{
			return;
		}

		gameObject.SetActive(true);
		m_warningTxt.text = text;
		m_warningTxt.SetAlpha(m_warningTxt.color.a);

		
		// The routine starts from the text's current alpha, which is 0 after Init.
		m_fadeRoutine = StartCoroutine(FadeRoutine());
	}
	
	private IEnumerator FadeRoutine()
	{
		bool fadeOut = false;
		bool stay = false;

		float alpha = m_warningTxt.color.a;
		
		while(true)
		{
			if(!fadeOut)
			{
				// With m_fadeInTime 1.0 at 60 fps, alpha rises by about 0.0167 per frame, so it
				// reaches 1 after roughly 60 frames.
				alpha += Time.deltaTime/m_fadeInTime;
				
				if(alpha > 1.0f)
				{
					alpha = 1.0f;
					fadeOut = true;
					stay = true;
				}
				
				m_warningTxt.SetAlpha(alpha);
			}

			if(stay)
			{
				// The hold happens in the same iteration that reached full alpha, and the fade-out
				// step runs right after it.
				yield return new WaitForSeconds(m_stayTime);
				stay = false;
			}

			if(fadeOut)
			{
				alpha -= Time.deltaTime/m_fadeOutTime;
				
				if(alpha < 0.0f)
				{
					alpha = 0.0f;
					break;
				}
				
				m_warningTxt.SetAlpha(alpha);
			}

			yield return null;
		}
		
		m_fadeRoutine = null;
		m_warningTxt.SetAlpha(alpha);
		
		gameObject.SetActive(false);
	}
}
