/*
 * Event popup offering a video ad that raises a reward count. Init destroys the popup outside the
 * event period, otherwise it caches the event mission. Open resets to the before-ad group showing
 * a count of 1. A successful ad swaps to the after-ad group, punches the text and counts from 1 to
 * 10 over a second. OK reports whether an ad was watched to the mission and closes the popup.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ThanksGivingAdsUI : PopUpBase
{
	[Header("Before group")]
	public GameObject m_beforeAdGroup;
	public ButtonBase m_okBtn;
	public ButtonBase m_watchAdBtn;

	[Header("After group")]
	public GameObject m_afterAdGroup;
	public ButtonBase m_okAfterAdBtn;

	[Header("General")]
	public tk2dTextMesh m_receiveTxt;

	private EvtThanksGivingCollectStar m_eventMission;
	private bool m_watchAds;
	/// <summary>
	/// True while the post-ad animation runs; Close and OK refuse to act during it.
	/// </summary>
	private bool m_isAnimPlaying;

	public override void Init()
	{
		if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("THANKS_GIVING_2019"))
		{
			// Ads available during event period only
			Destroy(gameObject);
			return;
		}

		gameObject.SetActive(false);

		EventMission mission;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtThanksGivingCollectStar, out mission))
		{
			m_eventMission = mission as EvtThanksGivingCollectStar;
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

		m_receiveTxt.text = string.Format(Language.Get("event_thanksgivingad_receive", "Events"), 1);
		m_receiveTxt.transform.SetLocalPositionY(0.7f);

		m_beforeAdGroup.gameObject.SetActive(true);
		m_afterAdGroup.gameObject.SetActive(false);
	}

	public override void Focus() 
    {
	}

	public override bool Close()
	{
		// Returning false keeps the popup open until the count animation ends.
		if(m_isAnimPlaying) return false;

		gameObject.SetActive(false);

		return true;
	}

	public void OnClickOk()
	{
		if(m_isAnimPlaying) return;

		m_eventMission.RewardAdsWatched(m_watchAds);
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickWatchAds()
	{
		ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.THANKS_GIVING_STAR_BOOST, SuccessfulAdView);
	}

	/// <summary>
	/// A failed or skipped ad leaves the popup in its before-ad state with m_watchAds false.
	/// </summary>
	private void SuccessfulAdView(bool success)
	{
		if(success)
		{
			m_watchAds = true;
			StartCoroutine(PlayWatchedAdRoutine());
		}
	}

	private IEnumerator PlayWatchedAdRoutine()
	{
		m_isAnimPlaying = true;
		m_beforeAdGroup.gameObject.SetActive(false);
		m_afterAdGroup.gameObject.SetActive(true);

		var animTime = 1f;

		m_receiveTxt.transform.SetLocalPositionY(0.49f);
		m_receiveTxt.transform.DOPunchPosition(new Vector3(0f, 0.3f, 0f), animTime, 1, 1);

		yield return StartCoroutine(AnimReceiveCountRoutine());
		m_isAnimPlaying = false;
	}

	private IEnumerator AnimReceiveCountRoutine()
	{
		int amount = 1;
		int amountAfterAd = 10;
		float animTime = 1f;

		// The tween writes the interpolated value into the local amount, and OnUpdate reformats
		// the text each step, easing from 1 up to 10.
		DOTween.To(
			() => amount,
			x => amount = x,
			amountAfterAd,
			animTime)
		.SetEase(Ease.OutSine)
		.OnUpdate(() => {
			m_receiveTxt.text = string.Format(Language.Get("event_thanksgivingad_receive", "Events"), amount);
		});

		// The wait matches the tween length, so the caller's flag is cleared when the count
		// finishes.
		yield return new WaitForSeconds(animTime);
	}
}
