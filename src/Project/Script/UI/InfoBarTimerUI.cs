/*
 * Calls the supplied delegate every frame until it returns zero or less, or until the component is
 * disabled. This class never writes m_timerTxt.
 */
using UnityEngine;

public class InfoBarTimerUI : MonoBehaviour 
{
	public tk2dTextMesh m_timerTxt = null;

	private System.Func<float> m_timerDelegate = null;

	public void Init(System.Func<float> timerDelegate = null)
	{
		m_timerDelegate = timerDelegate;
	}

	private void OnDisable()
	{
		// Dropping the delegate on disable means it does not resume when the object is re-enabled.
		m_timerDelegate = null;
	}

	private void Update()
	{
		if(m_timerDelegate != null)
		{
			float result = m_timerDelegate();

			if(result <= 0.0f)
			{
				m_timerDelegate = null;
			}
		}
	}
}
