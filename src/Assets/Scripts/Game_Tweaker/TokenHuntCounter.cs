/*
 * Shows a token hunt score popup. Init hides it, and SetScore stores the value. DisplayCounter
 * scales the panel in, counts the text from 0 up to the stored score, spins a highlight, and
 * scales out and hides after five seconds.
 */
using DG.Tweening;
using UnityEngine;

public class TokenHuntCounter : MonoBehaviour
{
	[SerializeField] tk2dTextMesh m_counterText;
	[SerializeField] Transform m_highlight;
	int m_score;
	public void Init()
	{
		this.gameObject.SetActive(false);
	}
	public void DisplayCounter()
	{
		int tweenScore = 0;
		m_counterText.SetText(tweenScore.ToString());
		this.gameObject.SetActive(true);
		// Two incremental 90-degree loops of 4 s each, turning 180 degrees over 8 seconds.
		m_highlight.DOLocalRotate(Vector3.back * 90f, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(2, LoopType.Incremental).SetRelative(true);
		this.transform.localScale = Vector3.zero;
		this.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack);
		// The end value is read when the tween is created, so SetScore must come before
		// DisplayCounter. Counting runs from 0.7 s to 1.7 s.
		DOTween.To(() => tweenScore, x => { tweenScore = x; m_counterText.SetText(tweenScore.ToString()); }, m_score, 1.0f).SetDelay(0.7f);
		// The delay counts from the call, so shrinking starts at 5.0 s and the object hides at 5.4
		// s.
		this.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack).SetDelay(5.0f).OnComplete(() =>
		{
			this.gameObject.SetActive(false);
		});
	}
	public void SetScore(int score)
	{
		m_score = score;
	}
}
