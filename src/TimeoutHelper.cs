/*
 * Runs callbacks after a delay in scaled game time, keyed by string so a pending delay can be
 * cancelled, and offers a Timeout object to poll. SetTimeout stores each coroutine before starting
 * it. CancelTimeout removes and stops it. A finished coroutine removes its own key, then invokes
 * the callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeoutHelper : MonoSingleton<TimeoutHelper>
{
	/// <summary>
	/// Holds each key only while its wait is pending.
	/// </summary>
	private Dictionary<string, System.Collections.IEnumerator> timeCoroutineList = new Dictionary<string, System.Collections.IEnumerator>();

	public static Timeout CreateTimeout(float timeout)
	{
		return new Timeout(timeout);
	}

	/// <summary>
	/// Sets the timeout.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="time">Time.</param>
	/// <param name="callback">Callback.</param>
	public void SetTimeout(string key, float time, System.Action callback)
	{
		// A duplicate key is rejected, and the existing timeout keeps running.
		if (!timeCoroutineList.ContainsKey(key))
		{
			var coroutine = TimeoutCoroutine(key, time, callback);

			timeCoroutineList.Add(key, coroutine);
			StartCoroutine(coroutine);
		}
		else
		{
			Debug.LogWarningFormat("TimeoutHelper.SetTimeout : Key {0} already exists.", key);
		}
	}

	/// <summary>
	/// Cances the timeout.
	/// </summary>
	/// <param name="key">Key.</param>
	public void CancelTimeout(string key)
	{
		if (timeCoroutineList.ContainsKey(key))
		{
			var coroutine = timeCoroutineList[key];

			timeCoroutineList.Remove(key);
			StopCoroutine(coroutine);
		}
	}

	/// <summary>
	/// Timeouts the coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="key">Key.</param>
	/// <param name="timeout">Timeout.</param>
	/// <param name="callback">Callback.</param>
	private System.Collections.IEnumerator TimeoutCoroutine(string key, float timeout, System.Action callback)
	{
		var startTime = Time.time;

		// Scaled time stalls while timeScale is 0. With start 10 and timeout 2, it resumes on the
		// first frame where Time.time >= 12.
		while (Time.time < startTime + timeout)
			yield return null;

		// Removing the key before invoking lets the callback reuse the same key.
		if (timeCoroutineList.ContainsKey(key))
		{
			timeCoroutineList.Remove(key);
		}
			
		if (callback != null)
			callback.Invoke();
	}
}

public class Timeout
{
	private float startTime;
	private float timeout;
	private bool ignoreTimescale;

	public Timeout(float timeout, bool ignoreTimescale = false)
	{
		this.timeout = timeout;
		this.ignoreTimescale = ignoreTimescale;

		if (ignoreTimescale)
			startTime = Time.realtimeSinceStartup;
		else
			startTime = Time.time;
	}

	public bool HasReached
	{
		get {
			// Real time keeps counting while the game is paused.
			if (ignoreTimescale)
				return Time.realtimeSinceStartup >= startTime + timeout;
			else
				return Time.time >= startTime + timeout;
		}
	}
}
