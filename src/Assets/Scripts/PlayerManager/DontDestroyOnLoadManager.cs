/*
 * Keeps the first-awakened instance alive across scene loads as the shared Instance.
 */
using System;
using UnityEngine;

public class DontDestroyOnLoadManager : MonoBehaviour
{
	public static DontDestroyOnLoadManager Instance;

	private void Awake()
	{
		if (Instance != null)
		{
			// Any later copy is destroyed at once, so only one persists.
			UnityEngine.Object.DestroyImmediate(base.gameObject);
		}
		else
		{
			Instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
	}
}
