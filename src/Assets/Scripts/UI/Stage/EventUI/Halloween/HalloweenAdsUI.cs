/*
 * A popup that offers a rewarded video during the Halloween pumpkin event and hands the outcome to
 * the event mission. Init destroys the popup when the event is not active; otherwise it hides the
 * popup and caches the pumpkin-collection mission. Open resets the watched flag and shows the
 * before-ads group. A successful ad sets the flag and swaps to the after-ads group. OnClickOk
 * passes the flag, with the position last stored by SetLastBatPos, to the mission's reward call,
 * then closes the popup.
 */
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class HalloweenAdsUI : PopUpBase
{
    [Header("Before ads group")]
    public GameObject m_beforeAdsGroup;
    public ButtonBase m_okBtn;
    public ButtonBase m_watchAdBtn;

    [Header("After ads group")]
    public GameObject m_afterAdBannerGO;
    public GameObject m_afterAdsGroup;
    public ButtonBase m_okAfterAdBtn;
    public tk2dTextMesh m_resultAdTxt;

    private Vector3 m_lastPos;
    private EvtHalloweenCollectPumpkin m_eventMission;
    /// <summary>
    /// Whether an ad completed since the last Open, kept as an anti-cheat obscured bool. Open
    /// clears it, so a success from an earlier showing never carries over.
    /// </summary>
    private ObscuredBool m_watchAds = false;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("HALLOWEEN_2019"))
        { 
            Destroy(this.gameObject);
            return;
        }
        gameObject.SetActive(false);

        // Gets current event mission
        EventMission mission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out mission))
        {
            m_eventMission = mission as EvtHalloweenCollectPumpkin;
        }

        m_okBtn.Init();
        m_watchAdBtn.Init();
        m_okAfterAdBtn.Init();
    }

    public void SetLastBatPos(Vector3 lastPos)
    {
        m_lastPos = lastPos;
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        m_watchAds = false;
        m_beforeAdsGroup.SetActive(true);
        m_afterAdsGroup.SetActive(false);
    }

    public override void Focus()
    {
    }


    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickOk()
    {   
        // Relies on Init having found the mission. Pressing OK without a successful ad passes
        // false, and m_lastPos is whatever SetLastBatPos stored last.
        m_eventMission.RewardAdsWatched(m_watchAds, m_lastPos);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickWatchAds()
    {
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.HALLOWEEN_PUMPKIN_BOOST, SuccessfulAdView);
    }

    private void SuccessfulAdView(bool success)
    {
        // A failed or cancelled ad leaves the before-ads group showing, so the player can try
        // again or press OK with the flag still false.
        if (success)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);

            m_resultAdTxt.text = string.Format(Language.Get("event_halloweenad_receive", "Events"), 10); //The only reward for adds in this event is always 10 pumpkins. 
            m_watchAds = true;

            // Show after ad display
            m_beforeAdsGroup.SetActive(false);
            m_afterAdsGroup.SetActive(true);
            // Nudges the banner up by 0.1 units over 0.3 seconds when the result appears.
            m_afterAdBannerGO.transform.DOPunchPosition(new Vector3(0, 0.1f, 0), 0.3f);
        }
    }
}
