/*
 * Starts a cooldown timer with a fixed out-time as soon as the scene starts.
 */
using UnityEngine;

public class _TestCDTimer : MonoBehaviour
{
	TimerCooldown m_timer = new TimerCooldown (false, true);

	void Start()
	{
		m_timer.SetOutTime(1234567);
		m_timer.Start ();
	}

	void Update()
	{
	}
}
