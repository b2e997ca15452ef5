/*
 * Quest-map floor node that swaps its floor sprite between the quest map's in-progress and done
 * sprite data and sets its unlock flag to match. DoSproutAnimation pops the floor in from zero
 * scale and then the main icon, each over 0.5 s with OutBack. It completes only after both tweens
 * end.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class QuestMapNode : QuestNodeBase
{
	public tk2dSprite m_floorSprite;

	public void SetActive(bool flag)
	{
		base.gameObject.SetActive(flag);
	}

	public void SetInProgress()
	{
		m_floorSprite.SetSprite(m_questMapUI.m_floorInProgressSpriteData.SpriteName);
		SetUnlock(false);
	}

	public void SetComplete()
	{
		m_floorSprite.SetSprite(m_questMapUI.m_floorDoneSpriteData.SpriteName);
		SetUnlock(true);
	}

	public IEnumerator DoSproutAnimation()
	{
		SetActive(true);
		m_mainIcon.gameObject.SetActive(false);
		m_mainIcon.transform.SetLocalScale(0f, 0f);
		m_floorSprite.gameObject.SetActive(true);
		m_floorSprite.transform.SetLocalScale(0f, 0f);
		bool animationDone = false;
		m_floorSprite.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
		{
			animationDone = true;
		});
		while (!animationDone)
		{
			yield return null;
		}
		// Reset so the second loop waits for the icon tween instead of passing straight through.
		animationDone = false;
		m_mainIcon.gameObject.SetActive(true);
		m_mainIcon.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
		{
			animationDone = true;
		});
		while (!animationDone)
		{
			yield return null;
		}
	}
}
