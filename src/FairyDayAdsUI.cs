/*
 * Runs a popup that lets the player watch a video ad to raise a fairy-day token reward. Init
 * removes the popup when the event is inactive; otherwise it hides it and caches the
 * wand-collection mission. Open shows the base token amount. A successful ad swaps to the after-ad
 * group and counts the shown amount up to the boosted value, while m_isAnimPlaying blocks both OK
 * and Close. OK tells the mission whether an ad was watched and then closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FairyDayAdsUI : PopUpBase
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

    private EvtFairyDayCollectWand m_eventMission;
    private bool m_watchAds, m_isAnimPlaying;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        gameObject.SetActive(false);

        EventMission emission = null;
        // m_eventMission is set only when the manager finds this mission.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand, out emission))
        {
            m_eventMission = emission as EvtFairyDayCollectWand;
        }
        m_okBtn.Init();
        m_watchAdBtn.Init();

        m_okAfterAdBtn.Init();
    }

    #region POPUP
    public override void Open()
    {
        gameObject.SetActive(true);
        // Both flags are reset on every open, so an earlier ad view does not carry over.
        m_isAnimPlaying = false;
        m_watchAds = false;

        m_receiveTxt.text = string.Format(Language.Get("event_fairy_textformat_token", "Events"), m_eventMission.GetTokenAmount((int)m_eventMission.m_wandLvl));
        m_watchAdsTxt.text = string.Format(Language.Get("event_fairy_watch_ad", "Events"), m_eventMission.WatchAdsMultiplier);

        // 0.7 is the text height for the before-ad layout; the after-ad routine moves it to 0.49.
        m_receiveTxt.transform.SetLocalPositionY(0.7f);
        m_beforeAdGroup.gameObject.SetActive(true);
        m_afterAdGroup.gameObject.SetActive(false);
    }

    public override void Focus()
    {

    }

    /// <summary>
    /// Returning false refuses the close while the animation runs.
    /// </summary>
    public override bool Close()
    {
        if (m_isAnimPlaying)
        {
            return false;
        }

        gameObject.SetActive(false);
        return true;
    }
    #endregion

    #region ON CLICK
    public void OnClickOk()
    {
        if (m_isAnimPlaying)
        {
            return;
        }

        // The mission receives whether an ad was watched in this opening of the popup.
        m_eventMission.RewardAdsWatched(m_watchAds);

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickWatchAds()
    {
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.FAIRY_TOKEN_BOOST, SuccessfulAdView);
    }

    /// <summary>
    /// A failed or skipped view leaves the before-ad group shown and m_watchAds false.
    /// </summary>
    private void SuccessfulAdView(bool success)
    {
        if (success)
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

        float animTime = 1f;

        m_receiveTxt.transform.SetLocalPositionY(0.49f);
        // Punches the text 0.3 up on y over one second with a single vibration.
        m_receiveTxt.transform.DOPunchPosition(new Vector3(0f, 0.3f, 0f), animTime, 1, 1f, false);
        // Waits for the count-up, so the flag clears only after about one second.
        yield return StartCoroutine(AnimReceiveCountRoutine());

        m_isAnimPlaying = false;
    }


    /// <summary>
    /// Animates the shown amount from the base token amount to the boosted one, for example 10 to
    /// 30, over one second with OutSine, rewriting the text on each tween update.
    /// </summary>
    private IEnumerator AnimReceiveCountRoutine()
    {
        int amount = m_eventMission.GetTokenAmount((int)m_eventMission.m_wandLvl);
        int amountAfterAd = m_eventMission.GetTokenAmount((int)m_eventMission.m_wandLvl, true);

        float animTime = 1f;

        DOTween.To(() => amount, x => amount = x, amountAfterAd, animTime).SetEase(Ease.OutSine)
        .OnUpdate(() =>
        {
            m_receiveTxt.text = string.Format(Language.Get("event_fairy_textformat_token", "Events"), amount);
        });

        // Matches the tween's duration so the caller resumes when the count ends.
        yield return new WaitForSeconds(animTime);
    }
    #endregion
}
