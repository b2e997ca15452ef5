/*
 * Holds the row of skill buttons, initialises them together, finds one by ability type and resets
 * them in bulk. Init records the tab's world position, which Hide later uses as the shown
 * position.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SkillTabUI : MonoBehaviour
{
	private Vector3 m_initialPos;

	public List<SkillButtonUI> m_skillButtonList = new List<SkillButtonUI>();

	public void Init()
	{
		m_initialPos = base.transform.position;
		for (int i = 0; i < m_skillButtonList.Count; i++)
		{
			m_skillButtonList[i].Init();
		}
	}

	public SkillButtonUI GetSkillButtonUI(ABILITY_TYPE type)
	{
		for (int i = 0; i < m_skillButtonList.Count; i++)
		{
			bool flag = m_skillButtonList[i].m_abilityType == type;
			if (flag)
			{
				return m_skillButtonList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Hiding moves the tab 4.7 units below the position recorded in Init, either at once or with a
	/// 0.5 second tween; showing returns it to that position.
	/// </summary>
	public void Hide(bool flag, bool instant = false)
	{
		float destinationY = 0f;
		if (flag)
		{
			destinationY = m_initialPos.y + -4.7f;
		}
		else
		{
			destinationY = m_initialPos.y;
		}
		if (instant)
		{
			base.transform.SetPositionY(destinationY);
		}
		else
		{
			base.transform.DOMoveY(destinationY, 0.5f);
		}
	}

	public void ResetAll()
	{
		for (int i = 0; i < m_skillButtonList.Count; i++)
		{
			m_skillButtonList[i].ResetToDefaultState();
		}
	}

	/// <summary>
	/// Locked buttons keep their state; every other button is forced to Normal.
	/// </summary>
	public void ResetUnlockedSkillToNormal()
	{
		for (int i = 0; i < m_skillButtonList.Count; i++)
		{
			bool flag = m_skillButtonList[i].m_currentState != SkillButtonUI.STATE.Locked;
			if (flag)
			{
				m_skillButtonList[i].ResetToState(SkillButtonUI.STATE.Normal);
			}
		}
	}
}
