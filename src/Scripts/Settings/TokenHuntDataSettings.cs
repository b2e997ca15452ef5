/*
 * Holds token hunt rank rewards in a ScriptableObject and uploads them to a Parse server.
 * UploadData configures the Parse client for m_serverType. It then stores an upload routine that
 * serializes the list to JSON and calls a cloud function. A ScriptableObject cannot start
 * coroutines itself, so the stored enumerator only advances when UploadTokenScoreRoutineUpdate is
 * called repeatedly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Parse;
using System.Threading.Tasks;

[CreateAssetMenu(fileName = "TokenHuntDataSettings", menuName = "TokenHuntDataSettings")]
public class TokenHuntDataSettings : ScriptableObject {

	[System.Serializable]
	public class TokenHuntData 
	{
		public enum TOKEN_GOAL_TYPE
		{
			TokenGained,
			TokenChallenge,
			TokenParticipation,
		}

		public int m_rankId;
		public TOKEN_GOAL_TYPE m_tokenGoalType;
		public int m_tokenNeeded;
		public int m_staff;
		public int m_lightstone;
		public int m_commonMat;
		public int m_rareMat;
		public int m_lightseed;
	}

	public List<TokenHuntData> m_tokenHuntDataList = new List<TokenHuntData>();
	public bool m_initialized;
	[HideInInspector]
	public ParseServerInitializer.ParseServerType m_serverType;
	private IEnumerator m_currRoutine;

	public void UploadData(Callback<bool> completeCallback)
	{
		InitParseInitializer();
		StartRoutine(UploadTokenHunt(completeCallback));
	}

	private void InitParseInitializer()
	{
		// Server settings come from a ParseServerInitializer found among loaded objects. Without
		// one, the client keeps whatever configuration it already had.
		ParseServerInitializer parseServerinit = FindObjectOfType<ParseServerInitializer>();

		if (parseServerinit != null)
		{
			ParseServerInitializer.ParseServerSettings parseServerSettings = parseServerinit.GetServerSetting(m_serverType);
			ParseClient.Initialize(new ParseClient.Configuration
			{
				Server = parseServerSettings.server,
				ApplicationId = parseServerSettings.applicationId,
				WindowsKey = parseServerSettings.dotNetKey,

			});
		}
		else
		{
			Debug.LogWarning("Fail to connect to server");
		}

		Debug.LogFormat("ParseUserEditor Connected to {0}", ParseClient.CurrentConfiguration.Server);
	}

	private IEnumerator UploadTokenHunt(Callback<bool> callbackResult)
	{
		string uploadDataStr = JsonConvert.SerializeObject(m_tokenHuntDataList);
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("uploadData", uploadDataStr);

		// Run Cloud Function
		Task<string> task = ParseCloud.CallFunctionAsync<string>("uploadTokenHuntData", requestParams);
		// Polls the task once per step instead of blocking, so each UploadTokenScoreRoutineUpdate
		// call checks it once.
		while (!task.IsCompleted)
		{
			yield return null;
		}

		if (!task.IsFaulted)
		{
			if (callbackResult != null)
			{
				callbackResult(true);
			}
		}
		else
		{
			Debug.LogWarning(task.Exception.InnerExceptions[0].Message);

			if (callbackResult != null)
			{
				callbackResult(false);
			}

		}
	}

	private void StartRoutine(IEnumerator routine)
	{
		// Replaces any routine still pending, so a second upload started before the first finishes
		// drops the first.
		m_currRoutine = routine;
	}

	public void UploadTokenScoreRoutineUpdate()
	{
		if (m_currRoutine != null)
		{
			// MoveNext runs the routine up to its next yield. Once it returns false, the routine
			// is cleared and later calls do nothing.
			if (!m_currRoutine.MoveNext())
				m_currRoutine = null;
		}
	}
}
