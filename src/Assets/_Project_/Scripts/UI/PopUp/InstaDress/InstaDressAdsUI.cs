/*
 * Shows the reward for the Insta Dress event, with an option to watch a video ad that raises it.
 * If the event isn't active, Init destroys the pop-up. Open shows the "before ad" group. A
 * successful ad swaps in the "after" group and counts the text up to the boosted amount. Ok and
 * Close are blocked while that animation runs, and Ok passes whether an ad was watched to
 * RewardAdsWatched.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class InstaDressAdsUI : PopUpBase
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

    EvtInstaDress m_eventMission;
    /// <summary>
    /// Set only by a successful ad view; Open resets it.
    /// </summary>
    bool m_watchAds;
    /// <summary>
    /// While true, Close returns false and Ok does nothing.
    /// </summary>
    bool m_isAnimPlaying;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020"))
        {
            Destroy(gameObject);
            return;
        }

        gameObject.SetActive(false);

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, out eventMission))
        {
            m_eventMission = eventMission as EvtInstaDress;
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

        // Both texts use the same token level; false asks GetCamPointAmount for the amount without
        // the ad bonus.
        m_receiveTxt.text = string.Format(Language.Get("event_insta_textformat_campoint", "Events"), m_eventMission.GetCamPointAmount((int)m_eventMission.m_tokenLevel, false));
        m_watchAdsTxt.text = string.Format(Language.Get("event_insta_watch_ad", "Events"), m_eventMission.WatchAdsMultiplier);

        // Moved back to its "before" height, since an earlier ad run leaves it at 0.49.
        m_receiveTxt.transform.SetLocalPositionY(0.7f);

        m_beforeAdGroup.gameObject.SetActive(true);
        m_afterAdGroup.gameObject.SetActive(false);
    }

    public override void Focus() { }

    public override bool Close()
    {
        if (m_isAnimPlaying)
            return false;

        gameObject.SetActive(false);

        return true;
    }

    public void OnClickOk()
    {
        if (m_isAnimPlaying)
            return;

        m_eventMission.RewardAdsWatched(m_watchAds);

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickWatchAds()
    {
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.INSTA_CAM_POINT_BOOST, SuccessfulAdView);
    }

    void SuccessfulAdView(bool success)
    {
        // A failed or skipped ad changes nothing, and the "before" group stays up.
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

        m_receiveTxt.transform.SetLocalPositionY(0.49f);

        // One punch (vibrato 1, elasticity 1) lasting one second.
        m_receiveTxt.transform.DOPunchPosition(new Vector3(0.0f, 0.3f, 0.0f), animTime, 1, 1, false);

        yield return StartCoroutine(AnimReceiveCountRoutine());

        m_isAnimPlaying = false;
    }

    IEnumerator AnimReceiveCountRoutine()
    {
        // The count starts at the amount without the ad and ends at the amount with it (the second
        // argument true).
        int amount = m_eventMission.GetCamPointAmount((int)m_eventMission.m_tokenLevel, false);
        int amountAfterAd = m_eventMission.GetCamPointAmount((int)m_eventMission.m_tokenLevel, true);
        float animTime = 1.0f;

        // The tween changes the local int, and OnUpdate rewrites the text from it each step.
        DOTween.To(() => { return amount; }, (x) => { amount = x; }, amountAfterAd, animTime).SetEase(Ease.OutSine).OnUpdate(() =>
        {
            m_receiveTxt.text = string.Format(Language.Get("event_insta_textformat_campoint", "Events"), amount);
        });

        // The wait matches the tween's length, so m_isAnimPlaying clears only after the count
        // finishes.
        yield return new WaitForSeconds(animTime);
    }
}
