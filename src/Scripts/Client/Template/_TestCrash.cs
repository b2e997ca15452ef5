using UnityEngine;

public class _TestCrash : MonoBehaviour
{
	public void OnClickCrashApp()
	{
		Debug.Log("Click crash!!");

		#if UNITY_ANDROID
		Application.ForceCrash(2);
		#elif UNITY_IOS
		Application.ForceCrash(3);
		#endif
	}
}
