/*
 * At Start, logs BigNumber results past double's range. Both operands are double.MaxValue times
 * 10, and the test logs their sum, product and the first divided by 10.
 */
using UnityEngine;

public class _TestBigNumber : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        Debug.Log("Max val: " + double.MaxValue);

        BigNumber n1 = (BigNumber)double.MaxValue * (BigNumber)10;
        BigNumber n2 = (BigNumber)double.MaxValue * (BigNumber)10;

        Debug.Log("number1: " + n1);
        Debug.Log("number2: " + n2);

        BigNumber result = n1 + n2;

        Debug.Log("Add: " + result);

        result = n1 * n2;
        Debug.Log("Multiply: " + result);

        result = n1 / (BigNumber)10;
        Debug.Log("Divide: " + result);
    }
}
