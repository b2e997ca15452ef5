/*
 * Row in the main Christmas pop-up that enables its collect button only while the mission holds
 * idle cookies, so a count of 0 disables it. OnOpenUI subscribes the refresh to the mission's
 * idle-cookie event and OnCloseUI removes it, so the two calls must be paired or the handler
 * stacks up.
 */
using System.Collections;
using UnityEngine;

public class ChristmasIdleCookieItemUI : MonoBehaviour 
{
	public tk2dClippedSprite m_progressBar;
	public tk2dTextMesh m_timerTxt;

	public IconText m_cookieProgressTxt;

	public CommonButton m_collectButton;

	private ChristmasMainPopUp m_mainPopUp;
	private EvtChristmasCollectCookie m_eventMission;

	public void Init(ChristmasMainPopUp mainPopUp)
	{
		m_mainPopUp = mainPopUp;
		m_eventMission = mainPopUp.m_eventMission;

		m_collectButton.Init();
	}

	public void UpdateUI()
	{
		int idleCookie = m_eventMission.m_idleCookie;
		m_collectButton.EnableButton(idleCookie > 0);
	}

	public void OnOpenUI()
	{
		m_eventMission.m_onIdleCookieUpdateUI += UpdateUI;

		UpdateUI();
		StartCoroutine(UpdateTimer());
	}

	public void OnCloseUI()
	{
		m_eventMission.m_onIdleCookieUpdateUI -= UpdateUI;
	}

	public void OnClickCollect()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_PACKET_OBTAINED);
		SaveSystem.SaveGame();
	}

	private IEnumerator UpdateTimer()
	{
		// Hides the timer text when the event is not active before its grace period.
		if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CHRISTMAS_2019"))
		{
			m_timerTxt.gameObject.SetActive(false);
			yield break;
		}	
	}
}
