/*
 * Enemy that only shows or hides itself by switching its game object's active state.
 */
using UnityEngine;

public class TowerOfLightObject : Enemy
{
	protected override void InitCustomData()
	{
		
	}

	public void Disable() {
		gameObject.SetActive(false);
	}

	public void Activate() {
		gameObject.SetActive(true);
	}
}
