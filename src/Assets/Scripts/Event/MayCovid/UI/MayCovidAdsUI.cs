/*
 * Runs a pop-up that offers a video ad to raise the token reward from 1 to 10. Init destroys the
 * pop-up when the event is off and otherwise finds the heart-collecting mission. Open resets the
 * pop-up to the before-ad group. A successful ad sets m_watchAds and plays a counting animation.
 * OK then passes that flag to the mission and closes the pop-up. OK and Close are both refused
 * while the animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MayCovidAdsUI : PopUpBase 
{
	[Header("Before group")]
	public GameObject 				m_beforeAdGroup;
	public ButtonBase 				m_okBtn;
	public ButtonBase 				m_watchAdBtn;
	public tk2dTextMesh 			m_watchAdsTxt;

	[Header("After group")]
	public GameObject 				m_afterAdGroup;
	public ButtonBase 				m_okAfterAdBtn;

	[Header("General")]
	public tk2dTextMesh 			m_receiveTxt;

	EvtMayCovidCollectHearts 		m_eventMission;
	bool 							m_watchAds;
	bool 							m_isAnimPlaying;
	
	#region Implementation
    public override void Init()
	{
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MAY_COVID_19"))
		{
			Destroy(this.gameObject);
			return;
		}

		this.gameObject.SetActive(false);

		EventMission eventMission;
		// If no such mission exists, m_eventMission stays null.
		if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtMayCovidCollectHearts, out eventMission))
		{
			m_eventMission = eventMission as EvtMayCovidCollectHearts;
		}

		m_okBtn.Init();
		m_watchAdBtn.Init();
		m_okAfterAdBtn.Init();
	}

	public override void Open()
	{
		this.gameObject.SetActive(true);

		m_isAnimPlaying = false;
		m_watchAds = false;

		// The 1 and 10 shown here match the start and end values that AnimReceiveCountRoutine
		// animates between.
		m_receiveTxt.text = string.Format(Language.Get("event_covid_textformat_token", "Events"), 1);
		m_watchAdsTxt.text = string.Format(Language.Get("event_covid_watch_ad", "Events"), 10);

		m_receiveTxt.transform.SetLocalPositionY(0.7f);

		m_beforeAdGroup.gameObject.SetActive(true);
		m_afterAdGroup.gameObject.SetActive(false);
	}

	public override void Focus()
	{
		
	}

    public override bool Close()
    {
		// Returning false tells the caller the pop-up refused to close.
		if (m_isAnimPlaying)
			return false;

        this.gameObject.SetActive(false);

        return true;
    }

    public void OnClickOk()
	{
		if (m_isAnimPlaying)
			return;

		//Collect reward here
		m_eventMission.RewardAdsWatched(m_watchAds);

		//Close
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
	
	public void OnClickWatchAds()
	{
		ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.MAY_COVID_TOKEN_BOOST, SuccessfulAdView);
	}

	/// <summary>
	/// Ad callback. On failure nothing changes and m_watchAds stays false, so OK grants the base
	/// reward.
	/// </summary>
	void SuccessfulAdView(bool success)
	{
		if (success)
		{
			m_watchAds = true;

			StartCoroutine(PlayWatchedAdRoutine());
		}
	}

	IEnumerator PlayWatchedAdRoutine()
	{
		m_isAnimPlaying = true;

		m_beforeAdGroup.gameObject.SetActive(false);
		m_afterAdGroup.gameObject.SetActive(true);

		float animTime = 1f;

		// The text drops from its Open height of 0.7 to 0.49, then punches up by 0.3 over one
		// second.
		m_receiveTxt.transform.SetLocalPositionY(0.49f);
		m_receiveTxt.transform.DOPunchPosition(new Vector3(0f, 0.3f, 0f), animTime, 1);

		// m_isAnimPlaying is cleared only after the count finishes, which takes about one second.
		yield return StartCoroutine(AnimReceiveCountRoutine());

		m_isAnimPlaying = false;
	}

	IEnumerator AnimReceiveCountRoutine()
	{
		int amount = 1;
		int amountAfterAd = 10;
		float animTime = 1f;
		
		// Tweens the int from 1 to 10 over one second with OutSine easing, and rewrites the
		// formatted text on every update.
		DOTween.To(() => amount, x => amount = x, amountAfterAd, animTime)
			.SetEase(Ease.OutSine)
			.OnUpdate(() =>
			{
				m_receiveTxt.text = string.Format(Language.Get("event_covid_textformat_token", "Events"), amount);
			});

        // The wait equals the tween's duration; it does not wait for the tween's completion
        // callback.
        yield return new WaitForSeconds(animTime);
    }
	#endregion
}
