/*
 * Sets up the Parse client from one of several serialized server settings picked by serverType.
 * init reads the chosen setting, copies its id and key onto an added ParseInitializeBehaviour and
 * configures ParseClient with the same values. The coroutines wait a frame before an anonymous
 * sign-in and fetch the server UTC time from a cloud function.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public class ParseServerInitializer : MonoSingleton<ParseServerInitializer> {
	public enum ParseServerType {
		Development,
		Staging,
		Testing,
		Live
	}

    [System.Serializable]
    public struct ParseServerSettings {
        public string server;
        public string applicationId;
        public string dotNetKey;
    }

	public ParseServerType serverType;

	public ParseServerSettings[] serverSettings;

	protected override void init() {
		base.init();

		var currentSetting = GetServerSetting();

		var behaviour = gameObject.AddComponent<ParseInitializeBehaviour>();
		behaviour.applicationID = currentSetting.applicationId;
		behaviour.dotnetKey = currentSetting.dotNetKey;
		ParseClient.Initialize(new ParseClient.Configuration {
			Server = currentSetting.server,
			ApplicationId = currentSetting.applicationId,
			WindowsKey = currentSetting.dotNetKey
		});
	}

	public ParseServerSettings GetServerSetting() {
		var type = (int)serverType;
		// Falls back to the first setting when HasIndex reports no entry for the chosen type.
		if (!serverSettings.HasIndex(type)) {
			type = 0;
		}
		return serverSettings[type];
	}
	
	public ParseServerSettings GetServerSetting(ParseServerType type) {
		var id = (int)type;
		if (!serverSettings.HasIndex(id)) {
			id = 0;
		}
		return serverSettings[id];
	}

	IEnumerator WaitForNextFrameToLogin() {
		// Waits one frame before checking whether a user is logged in.
		yield return null;
		if (!MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn) {
			MonoSingleton<CloudSaveManager>.Instance.SignInAsAnonymous (delegate (CloudSaveManager.CloudResult obj) {
				Debug.Log ("Results: " + obj);
			});
		}
	}
	
	IEnumerator GetServerUtcTimeCoroutine() {
		System.Threading.Tasks.Task<string> tsk = null;
		try {
			tsk = ParseCloud.CallFunctionAsync<string>("getServerUtcDateTime", new Dictionary<string, object>());

		} catch (System.Exception e) {
			Debug.LogWarning("getServerUtcDateTime Error " + e.Message);
			yield break;
		}

		// The loop polls once per frame and stops at completion or when this timeout is reached.
		Timeout timeout = TimeoutHelper.CreateTimeout(30);
		while(!tsk.IsCompleted && !timeout.HasReached) {
			yield return null;
		}
		
		try {
			if(timeout.HasReached) {
				// A timeout, cancel or fault ends the routine quietly without a log.
				yield break;
			}
			
			if(tsk.IsCanceled || tsk.IsFaulted) {
				yield break;
			}

			// Parses the returned string and converts it to UTC, and a parse error reaches the
			// catch below.
			var resultServerTimeUtc = System.DateTime.Parse(tsk.Result).ToUniversalTime();
			Debug.Log("Result: " + resultServerTimeUtc.ToString());
			
		} catch (System.Exception e) {
			Debug.LogWarning("getServerUtcDateTime Error " + e.Message);
		}
	}
}
