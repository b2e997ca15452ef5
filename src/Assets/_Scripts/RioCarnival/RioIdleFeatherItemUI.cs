/*
 * Idle-feather widget for the event popup: a fill bar and a count against a fixed 120 capacity, a
 * countdown label, and a collect button. OnOpenUI subscribes UpdateUI to the mission's update
 * event and starts the timer; OnCloseUI must be paired with it to unsubscribe.
 */
using System.Collections;
using UnityEngine;

public class RioIdleFeatherItemUI : MonoBehaviour
{
	public tk2dClippedSprite m_progressBar;
	public tk2dTextMesh m_timerTxt;
	public IconText m_featherProgressTxt;
	public CommonButton m_collectButton;

	private RioCarnivalMainPopUp m_mainPopUp;
	private EvtRioCarnival m_eventMission;

	public void Init( RioCarnivalMainPopUp mainPopUp )
	{
		m_mainPopUp = mainPopUp;
		m_eventMission = mainPopUp.m_eventMission;

		m_collectButton.Init();
	}

	public void UpdateUI()
	{
		float totalFeather = (int)m_eventMission.m_idleFeather;
		float maxStorage = 120;

		// Example: 30 feathers gives a 0.25 clip width and the text "30/120"; the collect button
		// is enabled only when the count is above zero.
		float progressRatio = totalFeather / maxStorage;
		m_progressBar.clipTopRight = new Vector2( progressRatio, 1f );
		m_featherProgressTxt.SetText( totalFeather + "/" + maxStorage );

		m_collectButton.EnableButton( totalFeather > 0 );
	}

	public void OnOpenUI()
	{
		m_eventMission.m_onIdleFeatherUpdateUI += UpdateUI;

		UpdateUI();

		StartCoroutine( UpdateTimer() );
	}

	public void OnCloseUI()
	{
		m_eventMission.m_onIdleFeatherUpdateUI -= UpdateUI;
	}

	public void OnClickCollect()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.CNY_PACKET_OBTAINED );

		m_eventMission.ClaimIdleFeather();
		m_mainPopUp.UpdateFeatherTxt( true );

		m_mainPopUp.m_miniChestItemUI.UpdateButtonUI();

		SaveSystem.SaveGame();
	}

	private IEnumerator UpdateTimer()
	{
		// Outside the active period the timer label is hidden and the coroutine ends.
		bool isEventActive = MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod( "RIO_CARNIVAL_2019" );
		if( !isEventActive )
		{
			m_timerTxt.gameObject.SetActive( false );
			yield break;
		}

		while( true )
		{
			if( m_eventMission.IsIdleFeatherMaxed )
			{
				m_timerTxt.text = Language.Get( "ui_text_max" );

				// While storage is maxed, the label stays on the max text and is polled every
				// frame; the one-second tick resumes once storage drops.
				while( m_eventMission.IsIdleFeatherMaxed )
				{
					yield return null;	
				}
			}
			else
			{
				m_timerTxt.text = m_eventMission.m_idleFeatherTimer.DisplayMinuteType();
			}

			yield return new WaitForSeconds( 1 );
		}
	}
}
