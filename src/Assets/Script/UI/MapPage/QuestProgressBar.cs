/*
 * Animates a horizontal progress bar. SetProgress tweens an icon between two anchors and widens a
 * sliced bar, while a dashed line scrolls toward the target. ResetProgress runs a fixed sequence:
 * stop the scrolling, collapse the line, tween back to zero, pop in the target icon, then grow the
 * line again and restart the scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class QuestProgressBar : MonoBehaviour
{
	[SerializeField]
	private Transform m_startPos;

	[SerializeField]
	private Transform m_targetPos;

	[SerializeField]
	private Transform m_progressIcon;

	[SerializeField]
	private tk2dSprite m_targetIcon;

	[SerializeField]
	private LineRenderer m_progressLineRenderer;

	[SerializeField]
	private tk2dSlicedSprite m_progressBar;

	[SerializeField]
	private float m_progressBarLength;

	[SerializeField]
	private float m_progressTweenSpd;

	[SerializeField]
	private float m_resetProgressTweenSpd;

	[SerializeField]
	private Ease m_progressEase;

	private Coroutine m_animateLineRoutine;

	public float Progress { get; private set; }
	public bool IsProgressFull { get { return (Progress >= 1f); } }

	private void Awake()
	{
		// The bar is sized to its full length here, then SetProgress(0) tweens it down to zero
		// width.
		m_progressBar.dimensions = new Vector2(m_progressBarLength, m_progressBar.dimensions.y);

		m_progressLineRenderer.positionCount = 2;
		// The line uses only the x of each anchor; y and z are fixed at 0.
		m_progressLineRenderer.SetPosition(0, new Vector3(m_startPos.position.x, 0f, 0f));
		m_progressLineRenderer.SetPosition(1, new Vector3(m_targetPos.position.x, 0f, 0f));

		SetProgress(0f);
	}

	private void OnEnable()
	{
		ToggleLineRendererAnimation(true);
	}

	public void SetProgress(float progress)
	{
		SetProgress(progress, m_progressTweenSpd);
	}

	private void SetProgress(float progress, float tweenSpeed)
	{
		// Progress is used as a lerp factor, so 0.5 puts the icon halfway and the bar at half of
		// m_progressBarLength.
		Vector3 targetPos = Vector3.Lerp(m_startPos.position, m_targetPos.position, progress);
		float xtarget = Mathf.Lerp(0f, m_progressBarLength, progress);

		m_progressIcon.DOMove(targetPos, tweenSpeed).SetEase(m_progressEase);

		float xLength = m_progressBar.dimensions.x;
		DOTween.To(() => xLength, x => { m_progressBar.dimensions = new Vector2(x, m_progressBar.dimensions.y); }, xtarget, tweenSpeed).SetEase(m_progressEase);

		// Set at once, so IsProgressFull can be true before the tweens finish.
		Progress = progress;
	}

	public void ResetProgress()
	{
		StartCoroutine(ResetProgressCoroutine());
	}

	public void SetTargetIcon(string spriteName)
	{
		m_targetIcon.SetSprite(spriteName);
	}

	public void ToggleProgressBar(bool enable)
	{
		gameObject.SetActive(enable);
	}

	private IEnumerator ResetProgressCoroutine()
	{
		ToggleLineRendererAnimation(false);

		m_progressLineRenderer.SetPosition(1, new Vector3(m_startPos.position.x, 0f, 0f));
		m_targetIcon.gameObject.SetActive(false);

		SetProgress(0f, m_resetProgressTweenSpd);
		// Waits for the reset tween, whose length equals m_resetProgressTweenSpd.
		yield return new WaitForSeconds(m_resetProgressTweenSpd);

		ShowTargetIcon();
		yield return new WaitForSeconds(0.25f);

		ShowLineRenderer();
	}

	private void ShowTargetIcon()
	{
		m_targetIcon.gameObject.SetActive(true);
		m_targetIcon.transform.DOPunchScale(new Vector3(m_targetIcon.scale.x * 2f, m_targetIcon.scale.y * 2f, 1f), 0.25f, 10, 1f);
	}

	private void ShowLineRenderer()
	{
		float xLength = m_startPos.position.x;
		// Stretches the line end from the start x to the target x over 0.5 s, then restarts the
		// scrolling.
		DOTween.To(() => xLength, x => { m_progressLineRenderer.SetPosition(1, new Vector3(x, 0f, 0f)); }, m_targetPos.position.x, 0.5f)
			.OnComplete(() => 
			{
				ToggleLineRendererAnimation(true); 
			});
	}

	private void ToggleLineRendererAnimation(bool enable)
	{
		if (enable)
			m_animateLineRoutine = StartCoroutine(AnimateLineCoroutine());
		else
			StopCoroutine(m_animateLineRoutine);
	}

	private IEnumerator AnimateLineCoroutine()
	{
		Vector2 offset = Vector2.zero;
		float time = 0.25f;
		while (true)
		{
			m_progressLineRenderer.material.mainTextureOffset = offset;
			// Moves the offset by 0.25 per second, so the texture repeats every 4 s.
			offset.x -= (Time.deltaTime * time);
			if (offset.x < -1)
				offset.x++;
			yield return null;
		}
	}


}
