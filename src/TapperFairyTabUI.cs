/*
 * Holds the tapper fairy button and slides its tab between the starting position and 6 units below
 * it. Init shows or hides the tab at once from the pet intro flag; later calls to Hide tween the
 * move.
 */
using DG.Tweening;
using UnityEngine;

public class TapperFairyTabUI : MonoBehaviour
{
	//pet perk
	public TapperFairyButtonUI m_tapperFairyButtonUI;
	
	Vector3 m_initialPos;
	
	public void Init()
	{
		// Both target heights derive from this value, so it must be captured before Hide is
		// called.
		m_initialPos = this.transform.position;

		m_tapperFairyButtonUI.Init();

		//init 이 되면 그에 맞춰서 위치 옮기기.
		Hide(PetManager.Instance.m_introToGetTapperFairy == false, true);
	}

	public void Hide(bool flag, bool instant = false)
	{
		float targetY = 0;

		//숨기기
		if(flag)
		{
			// Hidden means 6 world units below the starting height.
			targetY = m_initialPos.y - 6;
		}
		else
		{
			targetY = m_initialPos.y;
		}

		if(instant)
		{
			this.transform.SetPositionY(targetY);
		}
		else
		{
			// Without instant, the tab tweens to the target height over half a second.
			this.transform.DOMoveY(targetY, 0.50f);
		}
	}
}
