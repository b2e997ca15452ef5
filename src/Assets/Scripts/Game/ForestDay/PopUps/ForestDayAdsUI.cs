/*
 * Offers an ad-watching boost for the Forest Day acorn event mission. The pop-up opens showing a
 * reward of 1 token and a watch-ad button that advertises 10. A successful rewarded video sets
 * m_watchAds, swaps the before group for the after group, and plays a punch animation plus a
 * 1-to-10 count. While that plays, m_isAnimPlaying blocks both Close and OK. OK reports to the
 * mission whether an ad was watched, then closes the pop-up.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ForestDayAdsUI : PopUpBase
{
    [Header("Before group")]
    public GameObject   m_beforeAdGroup;
    public ButtonBase   m_okBtn;
    public ButtonBase   m_watchAdBtn;
    public tk2dTextMesh m_watchAdsTxt;

    [Header("After group")]
    public GameObject m_afterAdGroup;
    public ButtonBase m_okAfterAdBtn;

    [Header("General")]
    public tk2dTextMesh m_receiveTxt;

    private EvtForestDayCollectAcorn m_eventMission;
    private bool                     m_watchAds;
    /// <summary>
    /// While true, Close refuses and OnClickOk does nothing. It is set only for the duration of
    /// PlayWatchedAdRoutine.
    /// </summary>
    private bool                     m_isAnimPlaying;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FOREST_DAY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        gameObject.SetActive(false);

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtForestDayCollectAcorn, out eventMission))
        {
            m_eventMission = eventMission as EvtForestDayCollectAcorn;
        }

        m_okBtn.Init();
        m_watchAdBtn.Init();
        m_okAfterAdBtn.Init();
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        // Both flags reset on every open, so a reward from a previous opening is not reported
        // again.
        m_isAnimPlaying = false;
        m_watchAds      = false;

        m_receiveTxt.text  = string.Format(Language.Get("event_forest_textformat_token", "Events"), 1);
        m_watchAdsTxt.text = string.Format(Language.Get("event_forest_watch_ad", "Events"), 10);

        // 0.7 is the resting height before an ad. PlayWatchedAdRoutine moves the text to 0.49
        // before punching it.
        m_receiveTxt.transform.SetLocalPositionY(0.7f);
        m_beforeAdGroup.gameObject.SetActive(true);
        m_afterAdGroup.gameObject.SetActive(false);
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        if (m_isAnimPlaying)
        {
            // Returning false refuses the close, so the count animation cannot be cut off midway.
            return false;
        }

        gameObject.SetActive(false);
        return true;
    }

    public void OnClickOk()
    {
        if (m_isAnimPlaying)
        {
            return;
        }

        // Passes false when the player presses OK without a successful ad view.
        m_eventMission.RewardAdsWatched(m_watchAds);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickWatchAds()
    {
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.FOREST_ACORN_BOOST, SuccessfulAdView);
    }

    private void SuccessfulAdView(bool success)
    {
        // A failed or skipped view changes nothing, and the before group stays visible.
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
        // Punches the text 0.3 units upward over one second, with one vibration and elasticity 1.
        m_receiveTxt.transform.DOPunchPosition(new Vector3(0, 0.3f), animTime, 1, 1f);

        // Waits for the count to finish before clearing m_isAnimPlaying.
        yield return StartCoroutine(AnimReceiveCountRoutine());

        m_isAnimPlaying = false;
    }

    private IEnumerator AnimReceiveCountRoutine()
    {
        int amount         = 1;
        int amountAfterAd  = 10;
        float animTime     = 1f;

        // Tweens a local integer from 1 to 10 over one second with OutSine easing. Every update
        // rewrites the receive text with the current value.
        DOTween.To(
            getter: () => amount,
            setter: x => amount = x,
            endValue: amountAfterAd,
            duration: animTime
        ).SetEase(Ease.OutSine).OnUpdate(() => m_receiveTxt.text = string.Format(Language.Get("event_forest_textformat_token", "Events"), amount));

        // The wait equals the tween duration, so the caller resumes only once the count has
        // reached 10.
        yield return new WaitForSeconds(animTime);
    }
}
