/*
 * Shows and hides an overlay whose skeleton loops the "walk" animation on track 0 while open. Init
 * and Close clear that track with an empty animation.
 */
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;

public class TaskProgressOverlay : OverlayBase
{
	public SkeletonAnimation m_turtieSkeleton;

	public override void Init()
	{
		gameObject.SetActive(false);
		m_turtieSkeleton.AnimationState.SetEmptyAnimation(0, 0);
	}

	public override void Open()
	{
		gameObject.SetActive(true);
		m_turtieSkeleton.AnimationState.SetAnimation(0, "walk", true);
	}

	public override void Close()
	{
		m_turtieSkeleton.AnimationState.SetEmptyAnimation(0, 0);
		gameObject.SetActive(false);
	}
}
