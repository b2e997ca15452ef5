/*
 * Shows a pulsing tap prompt and counts taps while it is visible. InitTap resets the count, hooks
 * DetectTap to the stage's tap event and starts the pulse. Close unhooks it, stops the pulse and
 * hides the prompt, while Alive and NumTap let callers poll the result.
 */
using UnityEngine;
using DG.Tweening;

public class TapIndicatorUI : MonoBehaviour
{
	public tk2dTextMesh m_tapTxt;

	public bool Alive { get { return m_alive; } }
	public int NumTap { get { return m_numTap; } }

	private Tween m_animationTween;

	private bool m_alive;
	private int m_numTap;

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public void InitTap()
	{
		StageManager.Instance.m_onTap += DetectTap;
		m_numTap = 0;

		m_alive = true;
		gameObject.SetActive(true);

		//txt dotween.
		//위아래로 움직이는 형태.
		m_tapTxt.transform.localScale = Vector3.one;
		// The scale is reset first, so the pulse always runs from 1 to 1.3 instead of growing with
		// each InitTap.
		Vector3 targetScale = m_tapTxt.transform.localScale * 1.3f;
		m_animationTween.Kill();
		// Loops of -1 with Yoyo repeat the 0.3-second grow-and-shrink until Close kills it.
		m_animationTween = m_tapTxt.transform.DOScale(targetScale, 0.3f)
									.SetLoops(-1, LoopType.Yoyo);
	}

	public void Close()
	{
		// This guard lets Close be called twice without unhooking DetectTap again.
		if(m_alive == false)
			return;
		StageManager.Instance.m_onTap -= DetectTap;

		m_alive = false;

		m_animationTween.Kill();
		m_animationTween = null;

		gameObject.SetActive(false);
	}

	//stageManager.onTap 밖에서는 callback 으로 등록하려고 해도 t를 받을 수 없으므로 Tap 카운트만 한다.
	private void DetectTap()
	{
		m_numTap += 1;
	}
}
