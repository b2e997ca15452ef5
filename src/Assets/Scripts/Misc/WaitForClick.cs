/*
 * Lets a coroutine yield until a UI item is clicked or an optional time limit drops below zero,
 * waiting one end-of-frame per step.
 */
using System.Collections;
using UnityEngine;

public class WaitForClick : IEnumerator {

	tk2dUIItem m_tk2dUIItem;
	float m_timeLimit;

	bool m_hasClick;
	bool m_hasTimeLimit;

	public WaitForClick(tk2dUIItem uiItem)
	{
		m_tk2dUIItem = uiItem;
		m_tk2dUIItem.OnClick += HasClick;
	}

	public WaitForClick(tk2dUIItem uiItem, float timeLimit)
	{
		m_tk2dUIItem = uiItem;
		m_tk2dUIItem.OnClick += HasClick;

		m_hasTimeLimit = true;
		m_timeLimit = timeLimit;
	}

	public void HasClick()
	{
		if (m_hasClick)
			return;

		m_hasClick = true;
		// Unsubscribing on the first click stops later clicks from reaching this object.
		m_tk2dUIItem.OnClick -= HasClick;
	}

	public bool MoveNext()
	{
		return !m_hasClick && !HasTimeRanOut();
	}

   	public void Reset() 
	{
		m_hasClick = false;
	}

	public object Current {
		get {
			if (m_hasClick || (m_hasTimeLimit && m_timeLimit < 0f))
			{
				m_tk2dUIItem.OnClick -= HasClick;
				return null;
			}

			return new WaitForEndOfFrame();
		}
	}

	bool HasTimeRanOut()
	{
		if (m_hasTimeLimit)
		{
			// Each MoveNext subtracts frame time, so a limit of 2 runs out after about two seconds
			// of frames.
			m_timeLimit -= Time.deltaTime;

			if (m_timeLimit < 0f)
				return true;
			
			return false;
		}

		return false;
	}
}
