/*
 * Runs the carnival event's main popup. Init checks that the event is active, binds to the event
 * mission's update and upgrade callbacks, and builds one dress row per configured dress from a
 * hidden sample. Unless every dress is owned, Init also dresses the intro skeletons. Open shows
 * either the intro panel or the content panel, and OnClickContinue switches from intro to content
 * after the background fade ends. Coroutines started in Open keep the countdown label current and
 * clear the scrolling flag shortly after scroll events stop.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RioCarnivalMainPopUp : PopUpBase
{
    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_contentPanel;

    [Header("Intro Anya Panel")]
    public Spine.Unity.SkeletonAnimation[] m_introSpineSkeletonAnim;
    public SpriteRenderer m_introBgSprite;
    public ParticleSystem m_confettiParticle;
    /// <summary>
    /// Set only when the intro background fade completes, so taps on the intro panel are ignored
    /// until then.
    /// </summary>
    bool m_canClickContinue;
    /// <summary>
    /// True once the intro has been dismissed or every dress is owned; Open then goes straight to
    /// the content panel.
    /// </summary>
    bool m_introRioDress;

    [Header("Header Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_featherTxt;
    public tk2dTextMesh m_receiveFeatherTxt;
    public tk2dTextMesh m_rioBirdLvlTxt;
    public CommonButton m_upgradeButton;

    [Header("Scrollable Panel")]
    public tk2dUIScrollableArea m_scrollableArea;
    public RioMiniChestItemUI m_miniChestItemUI;
    public RioIdleFeatherItemUI m_rioIdleFeatherItemUI;
    public GameObject m_rioCarnivalItemUISample;
    public Transform m_container;
    /// <summary>
    /// World-unit spacing between dress rows; row i sits i * m_yGap below the sample, so with the
    /// default 2 the fourth row (i = 3) is 6 units down.
    /// </summary>
    public float m_yGap = 2f;
    /// <summary>
    /// Raised by OnScroll and cleared by CheckIfScrollingStop once no scroll event has arrived for
    /// m_checkTime seconds.
    /// </summary>
    public bool m_isScrolling;
    /// <summary>
    /// Seconds left before scrolling counts as stopped; only counted down while m_isScrolling is
    /// true, and each OnScroll resets it to 0.06.
    /// </summary>
    float m_checkTime = 0.5f;

    public EvtRioCarnival m_eventMission;
    /// <summary>
    /// One row per carnival dress entry in the avatar settings, filled once by PopulateInfo and
    /// refreshed by UpdateMainContent.
    /// </summary>
    List<RioCarnivalItemUI> m_dressItemUIList = new List<RioCarnivalItemUI>();
    /// <summary>
    /// Non-null while the feather label punch runs, which keeps punches from overlapping.
    /// </summary>
    Tween m_updateTween;

    public override void Init()
    {
        // If the event is not active, the popup destroys itself and nothing else is set up.
        if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019"))
        {
            Destroy(gameObject);
            return;
        }
        EventMission eventMission;
        // Subscribing lets the mission push feather and bird-level changes back into this popup;
        // the rest of Init and every later method read m_eventMission.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out eventMission))
        {
            m_eventMission = eventMission as EvtRioCarnival;
            m_eventMission.m_updateUI += OnEventUpdate;
            m_eventMission.m_onUpgradeRioCarnivalBird += UpdateRioCarnivalEventMainTexts;
        }

        // The child item UIs read m_eventMission from this popup in their Init, so they must run
        // after the mission is resolved above.
        m_upgradeButton.Init();
        m_miniChestItemUI.Init(this);
        m_rioIdleFeatherItemUI.Init(this);

        // PopulateInfo activates the object and content panel while it lays out rows; the
        // SetActive(false) at the end of Init hides them again until Open.
        PopulateInfo();

        // With every dress owned, the intro counts as seen and the intro skeletons are left
        // untouched.
        if (m_eventMission.AllDressPurchased)
        {
            m_introRioDress = true;
        }
        else
        {
            DressData b = null;
            DressData h = null;
            int t = 28;
            int t1 = 29;
            int t2 = 27;
            int t3 = 30;
            int t4 = 31;

            // Each intro skeleton gets the head and body of one dress id, and the five ids fill
            // the first five entries of m_introSpineSkeletonAnim in order, so that array needs at
            // least five.
            b = ManagerBase<AvatarManager>.Instance.GetDress(t, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(t, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[0], h, b);

            b = ManagerBase<AvatarManager>.Instance.GetDress(t1, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(t1, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[1], h, b);

            b = ManagerBase<AvatarManager>.Instance.GetDress(t2, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(t2, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[2], h, b);

            b = ManagerBase<AvatarManager>.Instance.GetDress(t3, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(t3, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[3], h, b);

            b = ManagerBase<AvatarManager>.Instance.GetDress(t4, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(t4, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[4], h, b);

            // Clears the staff slot attachment on every intro skeleton so none of them shows a
            // staff.
            for (int i = 0; i < m_introSpineSkeletonAnim.Length; ++i)
            {
                m_introSpineSkeletonAnim[i].Skeleton.FindSlot("staff").Attachment = null;
            }
        }

        m_scrollableArea.OnScroll += OnScroll;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);

        // Paired with DeactivateFavCountUpdate in Close, and called before UpdateMainContent reads
        // the mission.
        m_eventMission.CheckFavCountUpdate();
        UpdateMainContent();

        // Both coroutines run on this object, so deactivating it in Close stops them; each Open
        // starts new ones.
        StartCoroutine(TimeUpdate());
        StartCoroutine(CheckIfScrollingStop());

        // The intro plays only while it has not been seen and the event is still before its grace
        // period.
        if (!m_introRioDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RIO_CARNIVAL_2019"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);
            m_confettiParticle.Play();
            GameSystem.RunStaticClassCoroutine(SpawnFireWorks());
            // The background alpha starts at 0 and fades to 1 over 2 seconds, and Continue is
            // accepted only after that fade completes.
            Color x = m_introBgSprite.color;
            x.a = 0;
            m_introBgSprite.color = x;
            m_introBgSprite.DOFade(1, 2).SetEase(Ease.OutSine).OnComplete(() =>
            {
                m_canClickContinue = true;
            });
        }
        else
        {
            m_contentPanel.SetActive(true);

            m_miniChestItemUI.UpdateButtonUI();
            m_rioIdleFeatherItemUI.OnOpenUI();
        }
    }
    public override void Focus()
    {
        UpdateMainContent();
    }

    /// <summary>
    /// Spawns ten fireworks 0.1 seconds apart, each placed 1.1 units from the previous one at a
    /// random angle of 70 to 109 degrees, so the chain climbs with slight sideways drift. For
    /// example, an angle of 90 moves the position straight up by 1.1. The z value is lowered by 10
    /// once, before the loop.
    /// </summary>
    IEnumerator SpawnFireWorks()
    {
        float spreadDist = 1.1f;
        Vector3 pos = m_introAnyaPanel.transform.position;
        pos.z -= 10;
        for (int i = 0; i < 10; ++i)
        {
            float randAngle = Random.Range(70, 110) * Mathf.Deg2Rad;
            pos.x += Mathf.Cos(randAngle) * spreadDist;
            pos.y += Mathf.Sin(randAngle) * spreadDist;

            RioFireworkParticle particle = m_eventMission.SpawnFireworkParticle();
            particle.transform.position = pos;
            particle.Play();

            yield return new WaitForSeconds(0.1f);
        }
    }

    public override bool Close()
    {
        // Past the pre-grace window, and only while the last-chance popup has not been shown,
        // closing is refused and that popup is stacked instead; returning false keeps this popup
        // open.
        if (!m_eventMission.m_shownLastChance && !MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RIO_CARNIVAL_2019"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
            return false;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        m_eventMission.DeactivateFavCountUpdate();
        m_rioIdleFeatherItemUI.OnCloseUI();
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickUpgradeRioBird()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayRioBirdUpgradePopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnUpgradeRioBird()
    {
        UpdateRioCarnivalEventMainTexts();
    }

    public void OnClickClose()
    {
        // Unlike Close, this does not check m_shownLastChance, so after the grace cutoff the close
        // button opens the last-chance popup every time.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RIO_CARNIVAL_2019"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickContinue()
    {
        if (!m_canClickContinue)
            return;

        if (m_introAnyaPanel == null)
            return;

        // Marks the intro as seen so that a later Open skips it.
        m_introRioDress = true;

        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);

        m_miniChestItemUI.UpdateButtonUI();
        m_rioIdleFeatherItemUI.OnOpenUI();

        // Nulling the panel makes any later call return early at the check above, so the switch to
        // content happens once.
        m_introAnyaPanel = null;
    }

    private void OnEventUpdate()
    {
        // Updates that arrive while the popup is hidden are skipped, and Open and Focus refresh
        // the content anyway.
        if (gameObject.activeSelf)
        {
            UpdateMainContent();
        }
    }

    private void PopulateInfo()
    {
        m_contentPanel.SetActive(true);
        gameObject.SetActive(true);

        // The sample is enabled only while cloning so the clones start active, then it is hidden
        // so it does not show as a row.
        m_rioCarnivalItemUISample.SetActive(true);
        RioCarnivalDressData[] dressData = AvatarSettings.Instance.m_rioCarnivalDressData;
        for (int i = 0; i < dressData.Length; i++)
        {
            GameObject a = Instantiate(m_rioCarnivalItemUISample, m_container);
            // Rows are positioned in world space relative to the sample, not by the container's
            // layout.
            a.transform.position = m_rioCarnivalItemUISample.transform.position + Vector3.down * (i * m_yGap);

            RioCarnivalItemUI rioCarnivalItemUI = a.GetComponent<RioCarnivalItemUI>();
            rioCarnivalItemUI.Init(dressData[i]);
            m_dressItemUIList.Add(rioCarnivalItemUI);
        }
        UpdateRioCarnivalEventMainTexts();
        m_rioCarnivalItemUISample.SetActive(false);

        // Content length is re-measured only when there are at least two rows.
        if (m_dressItemUIList.Count > 1)
        {
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }
    }

    private void UpdateRioCarnivalEventMainTexts()
    {
        m_rioBirdLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_rioBirdLvl);
        // Shows the feather amount for the bird's current level, cast to int for GetFeatherAmount.
        m_receiveFeatherTxt.text = string.Format(Language.Get("event_carnival_lvl_up_outside", "Events"), m_eventMission.GetFeatherAmount((int)m_eventMission.m_rioBirdLvl));

        // At max level the upgrade button is disabled and shows the max label instead of the
        // upgrade label.
        if(m_eventMission.IsMaxRioBirdLvl)
        {
            m_upgradeButton.EnableButton(false);
            m_upgradeButton.SetText(Language.Get("ui_text_max", "Game"), 0);
        }
        else
        {
            m_upgradeButton.EnableButton(true);
            m_upgradeButton.SetText(Language.Get("ui_text_upgrade", "Game"), 0);
        }
    }

    public void UpdateFeatherTxt(bool withAnim = false)
    {
        m_featherTxt.text = m_eventMission.m_featherPoints.ToString();

        // A punch starts only when none is running, and the completion callback clears
        // m_updateTween so the next animated call can punch again.
        if (withAnim && m_updateTween == null)
        {
            m_updateTween = m_featherTxt.transform.DOPunchPosition(new Vector3(0, 0.1f, 0), 0.3f, 1, 0.1f).OnComplete(() => 
            { 
                m_updateTween = null;
            });
        }
    }

    void UpdateMainContent()
    {
        UpdateFeatherTxt();

        m_miniChestItemUI.UpdateButtonUI();

        foreach (RioCarnivalItemUI rioCarnivalItemUi in m_dressItemUIList)
        {
            rioCarnivalItemUi.UpdateContent();
        }
    }

    public void Cheat_GetPacketes()
    {

    }

    #region Synchro Remaining Time
    IEnumerator TimeUpdate()
    {
        GameEventManager.Event rioCarnivalEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("RIO_CARNIVAL_2019");
        // If the event is not found, the label shows the last-chance text in red and the coroutine
        // ends.
        if (rioCarnivalEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");
        // Waits one frame at a time until server time is synced, because the countdown is computed
        // from server UTC.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        var dt = rioCarnivalEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = rioCarnivalEvent.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft", "Game");
        string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), rioCarnivalEvent.RemainingDay);
        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (rioCarnivalEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
                break;
            }

            // Under one remaining day, the label counts down in hh:mm:ss to the grace date; for
            // example, 5400 seconds left shows 01:30:00. Once that time is reached, the label
            // turns red with the last-chance text and the loop stops.
            if (rioCarnivalEvent.RemainingDay < 1)
            {
                dt = rioCarnivalEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
                    break;
                }
            }
            else
            {
                // With a day or more left, the text is rebuilt only when the day count changes.
                if (rioCarnivalEvent.RemainingDay != dayRemain)
                {
                    timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), rioCarnivalEvent.RemainingDay);
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                    dayRemain = rioCarnivalEvent.RemainingDay;
                }
            }
            // Checks once per second, which drives both the hh:mm:ss tick and the detection of a
            // day change.
            yield return new WaitForSeconds(1);
        }
    }
    #endregion

    #region Scrolling Check

    private void OnScroll(tk2dUIScrollableArea area)
    {
        m_isScrolling = true;
        // Each scroll event restarts a 0.06 second window, and scrolling ends once a frame passes
        // after that window with no new event.
        m_checkTime = 0.06f;
    }

    /// <summary>
    /// Counts m_checkTime down by frame time while scrolling and clears the flag once it goes below
    /// zero; it loops until the object is deactivated.
    /// </summary>
    IEnumerator CheckIfScrollingStop()
    {
        while (true)
        {
            if (m_isScrolling)
            {
                m_checkTime -= Time.deltaTime;
                if (m_checkTime < 0)
                {
                    m_isScrolling = false;
                }
            }
            yield return null;
        }
    }
    #endregion
}
