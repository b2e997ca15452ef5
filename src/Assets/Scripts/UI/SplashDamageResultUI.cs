/*
 * Shows a one-off result panel with a stage count and a rotating light behind it, then hides
 * itself. SetSplashResultData sets the number, and DisplaySplashResult activates the object and
 * runs AnimateRoutine.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SplashDamageResultUI : MonoBehaviour
{
	public GameObject m_contentGO;

	public tk2dTextMesh m_stageTxt;

	public tk2dTextMesh m_stageLbl;

	public tk2dSprite m_mainBodySprite;

	public tk2dSprite m_retroLightSprite;

	public float m_overlayFadeTime = 0.5f;

	public float m_stayDuration = 3f;

	public float m_rotationSpeed = 1f;

	/// <summary>
	/// Reads alpha from the main body sprite only, but writes it to the label, the number and the
	/// body so all three fade together as one value.
	/// </summary>
	public float ContentAlpha
	{
		get
		{
			return m_mainBodySprite.color.a;
		}
		set
		{
			float alpha = value;
			m_stageLbl.SetAlpha(alpha);
			m_stageTxt.SetAlpha(alpha);
			m_mainBodySprite.SetAlpha(alpha);
		}
	}

	public void Init()
	{
		base.gameObject.SetActive(false);
	}

	public void SetSplashResultData(int stages)
	{
		m_stageTxt.text = stages.ToString();
	}

	public void DisplaySplashResult()
	{
		base.gameObject.SetActive(true);
		StartCoroutine(AnimateRoutine());
	}

	/// <summary>
	/// Fades the light in over 0.5 seconds, then turns it about Z by m_rotationSpeed degrees per
	/// second with no end. It stops when AnimateRoutine deactivates the object, since Unity halts
	/// coroutines on inactive objects.
	/// </summary>
	private IEnumerator RetroLightAnimRoutine()
	{
		m_retroLightSprite.SetAlpha(0f);
		DG.Tweening.DOTween.ToAlpha(() => m_retroLightSprite.color, delegate(Color x)
		{
			m_retroLightSprite.color = x;
		}, 1f, 0.5f);
		while (true)
		{
			m_retroLightSprite.transform.eulerAngles += Vector3.back * m_rotationSpeed * Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// With the default values the panel pops in over 0.7 s and stays for 3 s. It then shrinks to
	/// half size over 0.7 s while the content fades over 0.7 s and the light over 0.35 s, about 4.4
	/// s in all before it is hidden.
	/// </summary>
	private IEnumerator AnimateRoutine()
	{
		StartCoroutine(RetroLightAnimRoutine());
		m_contentGO.transform.SetLocalScale(0f, 0f);
		ContentAlpha = 1f;
		m_contentGO.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(0.7f);
		yield return new WaitForSeconds(m_stayDuration);
		float animTime = 0.7f;
		m_contentGO.transform.DOScale(new Vector3(0.5f, 0.5f, 1f), animTime).SetEase(Ease.InBack);
		DG.Tweening.DOTween.ToAlpha(() => m_retroLightSprite.color, delegate(Color x)
		{
			m_retroLightSprite.color = x;
		}, 0f, animTime * 0.5f);
		DG.Tweening.DOTween.To(() => ContentAlpha, delegate(float x)
		{
			ContentAlpha = x;
		}, 0f, animTime);
		yield return new WaitForSeconds(animTime);
		base.gameObject.SetActive(false);
	}
}
