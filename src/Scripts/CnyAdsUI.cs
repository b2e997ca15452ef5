/*
 * Runs the Chinese New Year ad popup, which offers a video ad to raise the red-packet reward. Init
 * destroys it unless the event is active and otherwise fetches the packet mission. Open resets the
 * state to the before-ad group showing the base amount. A successful ad switches to the after-ad
 * group and animates the amount up to the boosted value. OK then passes whether an ad was watched
 * to the mission and closes.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CnyAdsUI : PopUpBase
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

    EvtCnyCollectPackets m_eventMission;

    /// <summary>
    /// Becomes true only after a successful ad view; OnClickOk passes it to RewardAdsWatched.
    /// </summary>
    bool m_watchAds;
    /// <summary>
    /// True while the reward animation plays; both Close and OnClickOk refuse during that time.
    /// </summary>
    bool m_isAnimPlaying;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        gameObject.SetActive(false);

        EventMission eventMission;

        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out eventMission))
        {
            m_eventMission = eventMission as EvtCnyCollectPackets;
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

        m_receiveTxt.text = string.Format(Language.Get("event_cny_textformat_gold_packets", "Events"), m_eventMission.GetCnyPacketAmount((int)m_eventMission.m_fireRocketLvl, false));
        m_watchAdsTxt.text = string.Format(Language.Get("event_cny_watch_ad", "Events"), 5);

        // Puts the label back at its before-ad height, because PlayWatchedAdRoutine moves it.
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
            return false;
        }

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
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.CNY_PACKET_BOOST, SuccessfulAdView);
    }

    void SuccessfulAdView(bool success)
    {
        // A failed or skipped ad changes nothing, so the before-ad buttons stay usable.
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
        m_receiveTxt.transform.SetLocalPositionY(0.49f);
        m_receiveTxt.transform.DOPunchPosition(new Vector3(0, 0.3f, 0), animTime, 1, 1f);
        // The coroutine waits for the count-up, so m_isAnimPlaying stays true until the number
        // reaches its final value.
        yield return StartCoroutine(AnimReceiveCountRoutine());

        m_isAnimPlaying = false;
    }

    IEnumerator AnimReceiveCountRoutine()
    {
        int amount = m_eventMission.GetCnyPacketAmount((int)m_eventMission.m_fireRocketLvl, false);
        int amountAfterAd = m_eventMission.GetCnyPacketAmount((int)m_eventMission.m_fireRocketLvl, true);
        float animTime = 1f;

        // Tweens the local amount from the base to the boosted value, rewriting the label on each
        // update. The wait below matches the 1-second tween so the routine ends when the count
        // does.
        DOTween.To(() => amount, x => amount = x, amountAfterAd, animTime)
            .SetEase(Ease.OutSine)
            .OnUpdate(delegate () {
                m_receiveTxt.text = string.Format(Language.Get("event_cny_textformat_gold_packets", "Events"), amount);
            });

        yield return new WaitForSeconds(animTime);
    }
}
