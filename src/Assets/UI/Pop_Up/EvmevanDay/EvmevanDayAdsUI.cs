/*
 * Shows a token reward that the player can take at the base amount or raise by watching a video
 * ad. Init destroys the popup when the event is inactive; otherwise it caches the event mission
 * and initialises the buttons. Open resets the popup to the before-ad group with a base amount of
 * 1. A successful ad swaps to the after-ad group and counts the shown amount from 1 up to 10 over
 * one second. While that count runs, m_isAnimPlaying blocks both OK and Close.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class EvmevanDayAdsUI : PopUpBase
{
	[Header("Before group")]
	public GameObject m_beforeAdGroup;
	public ButtonBase m_okBtn;
	public ButtonBase m_watchAdBtn;
	public tk2dTextMesh m_watchAdsTxt;

	[Header("After group")]
	public GameObject m_afterAdGroup;
	public ButtonBase m_okAfterAdBtn;

	[Header("General")]
	public tk2dTextMesh m_receiveTxt;

	//cache
	private EvtEvmevanDayCollectToken m_eventMission = null;
	/// <summary>
	/// Set only by a successful ad view and passed to RewardAdsWatched on OK; Open clears it, so
	/// each opening starts without the boost.
	/// </summary>
	private bool m_watchAds = false;

	private bool m_isAnimPlaying = false;


	public override void Init()
	{
		//To make sure that this won't work if the event has passed grace period
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2020"))
		{
			//destroy here if event is inactive
			UnityEngine.Object.Destroy(gameObject);
			return;
		}

		gameObject.SetActive(false);

		//fetch the event mission
		EventMission mission = null;
		if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out mission))
		{
			m_eventMission = mission as EvtEvmevanDayCollectToken;
		}

		m_okBtn.Init();
		m_watchAdBtn.Init();
		m_okAfterAdBtn.Init();
	}

	public override void Open()
	{
		gameObject.SetActive(true);

		m_isAnimPlaying = false;
		m_watchAds = false;

		int amountBeforeAd = 1;
		m_receiveTxt.text = string.Format(Language.Get("event_evmevan_textformat_token", "Events"), amountBeforeAd);

		int adsMultiplier = 10;
		m_watchAdsTxt.text = string.Format(Language.Get("event_evmevan_watch_ad", "Events"), adsMultiplier);

		//adjust contents
		m_receiveTxt.transform.SetLocalPositionY(0.7f);

		m_beforeAdGroup.gameObject.SetActive(true);
		m_afterAdGroup.gameObject.SetActive(false);
	}

	public override void Focus() { /* Empty */ }

	public override bool Close()
	{
		// Returning false refuses the close while the count-up runs, so the amount finishes
		// animating before the popup hides.
		if (m_isAnimPlaying) return false;

		gameObject.SetActive(false);

		return true;
	}

	public void OnClickOk()
	{
		if (m_isAnimPlaying) return;

		// RewardAdsWatched is called only here; Close by itself never calls it.
		m_eventMission.RewardAdsWatched(m_watchAds);
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickWatchAds()
	{
		ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.EVMEVAN_TOKEN_BOOST, SuccessfulAdView);
	}

	/// <summary>
	/// Callback from ShowVideoAds. A failed ad leaves the before-ad group showing, so the base
	/// amount can still be taken.
	/// </summary>
	private void SuccessfulAdView(bool success)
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

		float animTime = 1.0f;

		//reset receive pos to normal
		m_receiveTxt.transform.SetLocalPositionY(0.49f);
		// Pushes the text 0.3 up and back once over one second, alongside the count-up.
		m_receiveTxt.transform.DOPunchPosition(new Vector3(0f, 0.3f, 0f), animTime, 1, 1f, false);

		// Waiting on the nested routine keeps m_isAnimPlaying true for the whole count, about one
		// second.
		yield return StartCoroutine(AnimReceiveCountRoutine());

		m_isAnimPlaying = false;
	}

	IEnumerator AnimReceiveCountRoutine()
	{
		int amount = 1;
		int amountAfterAd = 10;

		float animTime = 1.0f;

		// Tweens the local int from 1 to 10 with OutSine easing and reformats the label on each
		// update, so it steps through whole numbers before ending at 10.
		DOTween.To(() => amount, x => amount = x, amountAfterAd, animTime).SetEase(Ease.OutSine).OnUpdate(() => {
			m_receiveTxt.text = string.Format(Language.Get("event_evmevan_textformat_token", "Events"), amount);
		});

		// The wait matches the tween length, so the caller resumes about when the label reaches
		// 10.
		yield return new WaitForSeconds(animTime);
	}
}
