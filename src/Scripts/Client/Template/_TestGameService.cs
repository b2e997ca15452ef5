/*
 * Drives a manual test screen for the game service and Sign in with Apple agents. On start, one
 * coroutine creates both agents, registers a login callback and sets up the client, then waits for
 * that callback. A second coroutine waits for the game agent to report that it is initialized and
 * then shows the login state. Each button handler calls one agent method and writes the result
 * into the shared m_resultTxt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class _TestGameService : MonoBehaviour
{
	public tk2dTextMesh m_gcLoginStatusTxt;
	public tk2dTextMesh m_resultTxt;

	public tk2dTextMesh m_siwaTxt;
	public ButtonBase m_siwaConnectBtn;

	public ButtonBase m_connectBtn;
	public ButtonBase m_siwaGetAuthBtn;
	public ButtonBase m_siwaGetIdToken;
	public ButtonBase m_siwaGetUserId;

	public ButtonBase m_siwaCheckCredentials;

	void Start()
	{
		m_connectBtn.Init();
		m_siwaConnectBtn.Init();
		m_siwaGetAuthBtn.Init();
		m_siwaGetIdToken.Init();
		m_siwaGetUserId.Init();

		// The result text stays invisible until the first handler or callback writes into it and
		// raises its alpha back to 1.
		m_resultTxt.SetAlpha(0f);

		// Both coroutines run in parallel; the status loop only starts printing after
		// GameAgent.getIsInitialized returns true.
		StartCoroutine(TestRoutine());
		StartCoroutine(PrintLoginStatusRoutine());
	}

	public void OnClickConnect()
	{
		GameAgent.Instance.connect((code) =>
		{
			m_resultTxt.SetAlpha(1f);
			m_resultTxt.text = "GSCODE: " + code;

		});
	}

	public void OnClickSIWA()
	{
		SiwaAgent.Instance.Login((code, text) =>
		{
			m_resultTxt.SetAlpha(1f);
			m_resultTxt.text = "GSCODE: " + code + " text: " + text;
		});
	}

	public void OnClickSIWA_GetAuth()
	{
		var authData = SiwaAgent.Instance.GetAuthData();

		m_resultTxt.SetAlpha(1f);
		m_resultTxt.text = "Authentication: " + authData;
	}

	public void OnClickSIWA_GetUserId()
	{
		var userId = SiwaAgent.Instance.GetUserId();

		m_resultTxt.SetAlpha(1f);
		m_resultTxt.text = "UserId: " + userId;
	}

	public void OnClickSIWA_GetIdToken()
	{
		var idToken = SiwaAgent.Instance.GetIdToken();

		m_resultTxt.SetAlpha(1f);
		m_resultTxt.text = "IdToken: " + idToken;
	}

	public void OnClickGetCredentials()
	{
		string userId = "000000.0123456789abcdef0123456789abcdef.0000";

		SiwaAgent.Instance.CheckCredential(userId, ( state ) =>
		{
			m_resultTxt.SetAlpha(1f);
			m_resultTxt.text = "Credential State: " + state;
		});
	}

	IEnumerator TestRoutine()
	{
		bool isWaitingGameAgent = true;

		GameAgent.createInstanceIfNeed();
		SiwaAgent.createInstanceIfNeed();

		// The extra login callback is registered before setupClient, so a login that finishes
		// during setup still reaches it. It clears the captured local isWaitingGameAgent, which
		// ends the wait loop below.
		GameAgent.Instance.addExtraLoginCallback( ( code ) =>
		{
			m_resultTxt.SetAlpha(1f);
			m_resultTxt.text = " ADD EXTRA LOGIN CALLBACK GSCODE: " + code;

			isWaitingGameAgent = false;
		});

		GameAgent.Instance.setupClient();

		// The connect button's collider is enabled only when Sign in with Apple is supported, so
		// on other platforms it cannot be clicked.
		m_siwaConnectBtn.m_boxCollider.enabled = SiwaAgent.Instance.isSupported();
		m_siwaTxt.text = "Is SIWA Supported: " + SiwaAgent.Instance.isSupported();

		Timeout gameAgentConnectTimeout = TimeoutHelper.CreateTimeout(10f);

		// Waits frame by frame until the login callback fires or 10 seconds pass, whichever comes
		// first; nothing runs after the loop.
		while(! gameAgentConnectTimeout.HasReached && isWaitingGameAgent)
		{
			yield return null;
		}
	}

	IEnumerator PrintLoginStatusRoutine()
	{
		while(! GameAgent.getIsInitialized())
		{
			yield return null;
		}

		// Refreshes the login status once per second for as long as the coroutine keeps running.
		while(true)
		{
			m_gcLoginStatusTxt.text = string.Format("GCenter Logined: {0}", GameAgent.Instance.isLogined());
			yield return new WaitForSeconds(1f);
		}
	}
}
