/*
 * Spine-animated enemy: Activate shows it walking, and the DisplayAtOtherSide coroutine slides it
 * along x to the manager's inside spawn point, then sets it to idle.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class TurtieObject : Enemy
{
	public SkeletonAnimation m_turtieSkeleton;

	Spine.AnimationState m_animationState;

	protected override void InitCustomData()
	{
		// Activate and DisplayAtOtherSide both use this cached state, so InitCustomData must run
		// before them.
		m_animationState = m_turtieSkeleton.AnimationState;
	}

	public void Disable() {
		gameObject.SetActive(false);
	}

	public void Activate() {
		gameObject.SetActive(true);
		m_animationState.SetAnimation(0, "walk", true);
	}

	public IEnumerator DisplayAtOtherSide()
	{
		bool movementAnimationDone = false;

		Vector3 targetPos = ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position;
		transform.DOMoveX(targetPos.x, 3).OnComplete(()=>{movementAnimationDone = true;});

		// Waits one frame per loop until OnComplete sets the flag, so idle starts only after the
		// three-second move.
		while (movementAnimationDone == false) { yield return null; }

		m_animationState.SetAnimation(0, "idle", true);
	
	}
}
