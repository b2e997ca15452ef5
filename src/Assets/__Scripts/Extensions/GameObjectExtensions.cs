using UnityEngine;



public static class GameObjectExtensions
{

	// Set GameObject active ONLY if the provided value is different
	public static void SetActiveWithCheck(this GameObject gameObject, bool value)
	{
		if (gameObject.activeSelf != value)
			gameObject.SetActive(value);
	}

	public static int BitShiftLayer(this GameObject gameObject)
	{
		int layerBit = 1 << gameObject.layer;
		return layerBit;
	}
}
