/*
 * Calls the assigned m_onUpdate callback on each frame in which the M key is pressed down.
 */
using UnityEngine;

public class _TestCallbacks : MonoBehaviour
{
	public Callback m_onUpdate;
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.M))
		{
			m_onUpdate();
		}
	}
}
