/*
 * At Awake, fills a 10-element array through a helper and logs 1 through 10, showing the array is
 * modified in place.
 */
using UnityEngine;

public class _TestAwake : MonoBehaviour 
{
	void Awake()
    {
        int[] iArray = new int[10];

        TestArray(iArray);

        foreach (int val in iArray)
        {
            Debug.Log("intergerArr: " + val);
        }
    }

    void TestArray(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = i + 1;
        }
    }
}
