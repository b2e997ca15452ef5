/*
 * Shows a comic as a stack of pages that fade out one at a time on click. Init spreads the pages
 * in depth so the first sits nearest the camera, puts the input collider just in front of them,
 * and fades the first page in. FlipNext fades the current page to transparent, which reveals the
 * next one. After the last page it asks ComicManager to deactivate the comic. AllowClickNext
 * blocks clicks during a fade and for one second after each flip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ComicUI : MonoBehaviour 
{
	public SpriteRenderer[] m_comicPages; //the actual comic
    public float m_fadeInTime = 1.5f; //the duration of the fade in tweening
    public tk2dCamera m_comicCamera;
	public GameObject m_inputCollider;

	bool m_isAnimating = false;
	bool m_ableToReceiveInput = false;
	int m_currIndex = 0;

	public bool AllowClickNext { get { return !m_isAnimating && m_ableToReceiveInput; } }

	public void Init()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.COMIC_NEXT);

		// With 3 pages, z becomes -3, -2 and -1, so index 0 is frontmost and later pages lie
		// behind it.
		int _zPos = -m_comicPages.Length;

		Vector3 _newPos = Vector3.zero;

		for(int i = 0; i < m_comicPages.Length; i++)
		{
			_newPos = m_comicPages[i].transform.localPosition;
			_newPos.z = _zPos; 
			m_comicPages[i].transform.localPosition = _newPos;
			_zPos++;
		}

		if (m_comicPages.Length > 0)
			m_inputCollider.transform.localPosition = m_comicPages[0].transform.localPosition + (Vector3.back);

		StartCoroutine(FadeInTransition());
	}

	public void FlipNext() //function is called when one clicks anywhere in the current page
	{
		if (!AllowClickNext)
			return;

		AudioManager.Instance.PlaySFX(AudioDefination.COMIC_NEXT);

		m_isAnimating = true;

		DOTween.ToAlpha(()=> m_comicPages[m_currIndex].color, x=> m_comicPages[m_currIndex].color = x, 0f, 1f)
		.OnComplete(()=>
			{
				// m_isAnimating stays true after the last page, so no further clicks are accepted.
				if (m_currIndex >= m_comicPages.Length-1)
				{
					ComicManager.Instance.DeactivateComic();
				}
				else
				{
					m_isAnimating = false;
					m_currIndex++;
                    StartCoroutine(InputDelayTimer());
				}
			});
	}

	IEnumerator FadeInTransition()
	{
		m_ableToReceiveInput = false;

		// The later pages are hidden during the fade-in so they don't show through the transparent
		// first page.
		m_comicPages[0].SetAlpha(0f);

		if (m_comicPages.Length > 1)
		{
			for (int i=1; i < m_comicPages.Length; i++)
			{
				m_comicPages[i].gameObject.SetActive(false);
			}
		}

		bool bCompleteFadeIn = false;

		DOTween.ToAlpha(() => m_comicPages[0].color, x => m_comicPages[0].color = x, 1f, m_fadeInTime)
		.SetEase(Ease.OutSine)
		.OnComplete(() => { bCompleteFadeIn = true; });
		
		while (!bCompleteFadeIn)
			yield return null;

		if (m_comicPages.Length > 1)
		{
			for (int i=1; i < m_comicPages.Length; i++)
			{
				m_comicPages[i].gameObject.SetActive(true);
			}
		}

		m_ableToReceiveInput = true;
	}

    IEnumerator InputDelayTimer()
    {
        m_ableToReceiveInput = false;
        yield return new WaitForSeconds(1.0f);
        m_ableToReceiveInput = true;
    }
}
