/*
 * Test helpers that request a new staff or orb from its manager and log it.
 */
using UnityEngine;

public class _TestStaff : MonoBehaviour
{
	public void GetStaff()
	{
		var staff = StaffManager.Instance.GetNewStaff();

		Debug.Log("Get the new staff");
	}

	public void GetOrb()
	{
		var orb = OrbManager.Instance.GetNewOrb();

		Debug.Log("Get the new orb");
	}
}
