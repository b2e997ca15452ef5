/*
 * Popup offering a rewarded video to boost the cookie reward of the Christmas event mission. Init
 * destroys the popup when the event is inactive, otherwise caches the mission; Open shows the
 * pre-ad group with the base amount. A successful ad sets m_watchAds and counts the text up from
 * the base to the boosted amount while close and OK are blocked. OnClickOk passes the stored fairy
 * type and the ad flag to the mission, then closes through the UI manager, so SetClickedFairyType
 * must run before OK is pressed.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ChristmasAdsUI : PopUpBase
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

    /// <summary>
    /// Stays null when the mission lookup fails or the found mission is not this type; Open and
    /// OnClickOk read it.
    /// </summary>
    private EvtChristmasCollectCookie m_eventMission;
    private CREATURE_TYPE m_fairyType;

    /// <summary>
    /// Reset in Open and set only by a successful ad, so each opening starts without the boost.
    /// </summary>
    private bool m_watchAds;
    private bool m_isAnimPlaying;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
        {
            Destroy(this.gameObject);
            return;
        }

        gameObject.SetActive(false);

        EventMission eventMission;
        if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
        {
            m_eventMission = eventMission as EvtChristmasCollectCookie;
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

        m_receiveTxt.text = string.Format(Language.Get("event_christmas_textformat_cookies", "Events"), m_eventMission.GetCookiePointAmount(m_eventMission.m_cookieLvl, false));
        m_receiveTxt.transform.SetLocalPositionY(0.7f);

        m_beforeAdGroup.gameObject.SetActive(true);
        m_afterAdGroup.gameObject.SetActive(false);
    }
    public override void Focus() {}
    public override bool Close()
    {
        // Closing is refused while the post-ad animation runs.
        if (m_isAnimPlaying)
            return false;

        gameObject.SetActive(false);
        return true;
    }

    public void SetClickedFairyType(CREATURE_TYPE fairyType)
    {
        m_fairyType = fairyType;
    }

    public void OnClickOk()
    {
        if (m_isAnimPlaying)
            return;

        // The reward is granted here at OK, with the ad flag deciding the boost, not at the moment
        // the ad succeeds.
        m_eventMission.RewardAdsWatched(m_fairyType, m_watchAds);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickWatchAds()
    {
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.CHRISTMAS_COOKIE_BOOST, SuccessfulAdView);
    }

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
        m_receiveTxt.transform.SetLocalPositionY(0.49f);
        // The text is dropped to its post-ad height, then punched upward by 0.3 units over one
        // second.
        m_receiveTxt.transform.DOPunchPosition(new Vector3(0,0.3f,0), animTime, 1);
        
        // OK and close unblock only after the one-second count finishes.
        yield return StartCoroutine(AnimReceiveCountRoutine());
        m_isAnimPlaying = false;
    }

    IEnumerator AnimReceiveCountRoutine()
    {
        int amount = m_eventMission.GetCookiePointAmount(m_eventMission.m_cookieLvl, false);
        int amountAfterAd = m_eventMission.GetCookiePointAmount(m_eventMission.m_cookieLvl, true);
        float animTime = 1f;

        // Tweens a local copy of the amount and rewrites the text on every update, e.g. counting
        // 100 up to 150 over one second with a sine ease-out.
        DOTween.To(() => amount, x => amount = x, amountAfterAd, animTime).SetEase(Ease.OutSine).OnUpdate(()=> {
            m_receiveTxt.text = string.Format(Language.Get("event_christmas_textformat_cookies", "Events"), amount);
        });
        // Waiting the tween's own length makes the routine end when the count ends.
        yield return new WaitForSeconds(animTime);
    }
}
