using UnityEngine;

public static class RandomEx
{
	// One of the two values, each half of the time
	public static float RandomBetweenTwo(float first, float second)
	{
		return Random.Range(0, 2) == 0 ? first : second;
	}
}
