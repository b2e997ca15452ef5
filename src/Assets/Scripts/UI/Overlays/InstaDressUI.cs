/*
 * Builds the event's pop-up, which lists one row per configured data entry. Each row has a dress
 * panel and a head-dress panel showing cost and ownership. InstaDressUI clones a sample row for
 * each entry and hooks the event mission's callbacks to refresh the rows and the camera-bird
 * texts. It also runs two coroutines while open: a countdown to the grace date, and a scroll
 * watcher. Rows read m_checkScroll so that a tap ending a drag does not open the detail pop-up.
 * Close can refuse to close so that a last-chance pop-up is shown first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row holds two child panels: index 0 for the dress and index 1 for the head dress. Init and the
/// click handlers rely on this order.
/// </summary>
public class InstaDressItemUI : MonoBehaviour
{
    /// <summary>
    /// Child Panel-> Dress/Head Dress
    /// </summary>
    [System.Serializable]
    public class ChildPanelUI
    {
        public Spine.Unity.SkeletonAnimation m_spineAnim;
        public ButtonBase m_panelButton;
        public IconText m_camPointIconTxt;
        public IconText m_favCountIconTxt;

        public GameObject m_pricePanel;
        public GameObject m_ownedPanel;

        [HideInInspector]
        public Dress m_dress;
        [HideInInspector]
        public int m_camPointNeeded;
        [HideInInspector]
        public int m_favCount;

        /// <summary>
        /// Binds the dress, then applies its skin to the Spine animation so the panel previews the
        /// outfit.
        /// </summary>
        public void Init(Dress dressData)
        {
            m_dress = dressData;
            m_panelButton.Init();

            ManagerBase<AvatarManager>.Instance.SetSkin(m_spineAnim, m_dress.m_dressData);
        }

        public void SetCamPointNeeded(int point)
        {
            m_camPointNeeded = point;
            m_camPointIconTxt.SetText(m_camPointNeeded.ToString(), true, false);
        }

        public void SetFavCount(int favCount)
        {
            m_favCount = favCount;
            m_favCountIconTxt.SetText(m_favCount.ToString(), true, false);
        }

        public void UpdateContent()
        {
            // The owned panel and the price panel are kept mutually exclusive.
            m_ownedPanel.SetActive(m_dress.m_owned);
            m_pricePanel.SetActive(!m_dress.m_owned);
        }
    }

    public InstaDressUI m_instaDressUI;
    public ChildPanelUI[] m_panelList;
    public tk2dTextMesh m_instaIdTxt;
    public tk2dTextMesh m_instaDressDescTxt;
    public ButtonBase m_visitButton;

    private InstaDressData m_data;

    /// <summary>
    /// Looks up both Dress objects through AvatarManager by id and type, then fills the two panels
    /// and the texts.
    /// </summary>
    public void Init(InstaDressData data)
    {
        m_data = data;
        Dress dressData1 = ManagerBase<AvatarManager>.Instance.GetDress(m_data.m_dressData.m_id, m_data.m_dressData.m_dressType);
        Dress dressData2 = ManagerBase<AvatarManager>.Instance.GetDress(m_data.m_headDressData.m_id, m_data.m_headDressData.m_dressType);
        m_panelList[0].Init(dressData1);
        m_panelList[0].SetCamPointNeeded((int)m_data.m_dressCamPointCost);
        m_panelList[1].Init(dressData2);
        m_panelList[1].SetCamPointNeeded((int)m_data.m_headDressCamPointCost);

        m_instaIdTxt.text = m_data.m_instaId;
        m_instaDressDescTxt.text = m_data.InstaDressDesc;
        m_visitButton.Init();
        // Runs last so the owned and price panels reflect the current ownership as soon as the row
        // is built.
        UpdateContent();
    }

    public void UpdateContent()
    {
        m_panelList[0].UpdateContent();
        m_panelList[1].UpdateContent();
    }

    public void OnClickVisit()
    {
        Application.OpenURL(m_data.m_instaLink);
    }

    public void OnClickDressPanel()
    {
        // While the list is scrolling, the tap is ignored so that releasing a drag does not open
        // the detail.
        if (m_instaDressUI.m_checkScroll)
            return;

        // Stacks the detail pop-up above this one, passing the row's data and the chosen dress.
        ManagerBase<StageManagerUI>.Instance.DisplayInstaDressDetailUI(m_data, m_data.m_dressData, StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickHeadDressPanel()
    {
        if (m_instaDressUI.m_checkScroll)
            return;

        ManagerBase<StageManagerUI>.Instance.DisplayInstaDressDetailUI(m_data, m_data.m_headDressData, StageManagerUI.POP_STYLE.Stack);
    }
}

public class InstaDressUI : PopUpBase
{
    // Header Panel
    [Header("Header Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    
    
    public tk2dTextMesh m_camPointTxt;
    public tk2dTextMesh m_receiveCamPointTxt;
    public tk2dTextMesh m_camBirdLvlTxt;
    public CommonButton m_upgradeCamButton;

    // Scrollable area
    [Header("Scrollable Panel")]
    public tk2dUIScrollableArea m_scrollableArea;
    public GameObject m_instaDressItemUISample;
    public Transform m_container;
    /// <summary>
    /// Set by OnScroll and cleared by CheckIfScrollingStop once no scroll event has arrived for
    /// m_checkTime seconds.
    /// </summary>
    public bool m_checkScroll = false;
    private float m_checkTime = 0.5f;


    /// <summary>
    /// Vertical spacing between cloned rows, in world units.
    /// </summary>
    public float m_yGap = 2;
    public EvtInstaDress m_eventMission;
    
    List<InstaDressItemUI> m_dressItemUIList = new List<InstaDressItemUI>();

    public override void Init()
    {
        // Outside the event, the pop-up destroys itself instead of initialising.
        bool isEventActive = MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020");
        if (!isEventActive)
        {
            Destroy(gameObject);
            return;
        }

        EventMission m = null;
        // Hooks the mission's UI update and camera-bird upgrade callbacks so the rows and level
        // texts refresh when the mission changes.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(
            EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress,
            out m))
        {
            m_eventMission = m as EvtInstaDress;
            m_eventMission.m_updateUI += OnEventUpdate;
            m_eventMission.m_onUpgradeCamBird += UpdateCamBirdTexts;
        }

        m_upgradeCamButton.Init();

        // Runs before the object is deactivated. PopulateInfo activates the object itself while it
        // builds the rows.
        PopulateInfo();

        m_scrollableArea.OnScroll += OnScroll;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);
        UpdateMainContent();
        StartCoroutine(TimeUpdate());
        StartCoroutine(CheckIfScrollingStop());

        // Subscribed here and removed in Close, so received dresses refresh the content only while
        // the pop-up is open.
        ManagerBase<AvatarManager>.Instance.m_onReceiveDress += OnReceiveNewDress;
    }

    public override void Focus()
    {
        UpdateMainContent();
    }

    public override bool Close()
    {
        // Last Chance
        if (!m_eventMission.m_shownLastChance)
        {
            // Once the grace period has begun and last chance has not been shown yet, this returns
            // false. The pop-up then stays open while the last-chance pop-up is stacked on top.
            if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(
                    m_eventMission,
                    StageManagerUI.POP_STYLE.Stack);

                return false; // Don't close just yet, a POP-UP for Last Chance will appear right away
            }
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<AvatarManager>.Instance.m_onReceiveDress -= OnReceiveNewDress;
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickUpgradeCam()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayInstaDressCamUpgradePopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnUpgradeCamBird()
    {
        UpdateCamBirdTexts();
    }

    public void OnClickClose()
    {
        // Unlike Close, this shows the last-chance pop-up on every click after the grace period
        // begins, whatever m_shownLastChance holds.
        if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(
                m_eventMission,
                StageManagerUI.POP_STYLE.Stack);

            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private void OnEventUpdate()
    {
        // Updates are skipped while hidden; Open and Focus refresh everything when the pop-up is
        // shown again.
        if (gameObject.activeSelf)
        {
            for (int i = 0; i < m_dressItemUIList.Count; i++)
            {
                m_dressItemUIList[i].UpdateContent();
            }
        }
    }


    private void OnReceiveNewDress(Dress dress)
    {
        if (gameObject.activeSelf)
        {
            UpdateMainContent();
        }
    }

    private void PopulateInfo()
    {
        // The sample is made active so that its clones come out active, and it is hidden again
        // after the loop.
        gameObject.SetActive(true);
        m_instaDressItemUISample.SetActive(true);

        InstaDressData[] allInstaDress = AvatarSettings.Instance.m_instaDressData;
        for(int i = 0; i < allInstaDress.Length; i++)
        {
            GameObject data = Instantiate(m_instaDressItemUISample.gameObject, m_container);
            // Row i is placed i times m_yGap below the sample. For example, with m_yGap 2 the
            // third row (i = 2) sits 4 units lower.
            data.transform.position = m_instaDressItemUISample.transform.position + Vector3.down * (i * m_yGap);

            InstaDressItemUI itemUI = data.GetComponent<InstaDressItemUI>();
            itemUI.Init(allInstaDress[i]);

            m_dressItemUIList.Add(itemUI);
        }

        UpdateCamBirdTexts();

        m_instaDressItemUISample.SetActive(false);
        // The scrollable content length is only measured when there is more than one row.
        if(m_dressItemUIList.Count > 1)
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
    }

    private void UpdateCamBirdTexts()
    {
        m_camBirdLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_tokenLevel);
        // Shows the camera points granted at the current token level.
        m_receiveCamPointTxt.text = string.Format(Language.Get("event_instadress_lvl_up_outside", "Events"), m_eventMission.GetCamPointAmount((int)m_eventMission.m_tokenLevel, false));

        // At the maximum level the button is disabled and labelled max; otherwise it is re-enabled
        // with the upgrade label.
        if(m_eventMission.IsMaxCamBirdLvl)
        {
            m_upgradeCamButton.EnableButton(false, true);
            m_upgradeCamButton.SetText(Language.Get("ui_text_max", "Game"));
        }
        else
        {
            m_upgradeCamButton.EnableButton(true, true);
            m_upgradeCamButton.SetText(Language.Get("ui_text_upgrade", "Game"));
        }
    }

    private void UpdateMainContent()
    {
        // Only disables the button; nothing in UpdateMainContent enables it again.
        if(m_eventMission.AllDressPurchased)
        {
            m_upgradeCamButton.EnableButton(false, true);
        }

        m_camPointTxt.text = m_eventMission.m_tokenPoints.ToString();
        for (int i = 0; i < m_dressItemUIList.Count; i++)
        {
            m_dressItemUIList[i].UpdateContent();
        }
        
    }

    private IEnumerator TimeUpdate()
    {
        var instaDressEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("INSTA_DRESS_2020");

        // With no event object, the text shows the red last-chance label and the countdown stops.
        if (instaDressEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");

        // Waits for server time to sync before any remaining time is shown.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            yield return null;

        var dt = instaDressEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = instaDressEvent.RemainingDay;
        var labelStr = Language.Get("ui_text_timeleft", "Game");
        string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), instaDressEvent.RemainingDay);
        string format = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (instaDressEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
                break;
            }

            // Under one day left, the text counts down to m_graceDate as hours:minutes:seconds.
            // For example, 3 h 5 min 9 s gives "03:05:09". At zero or below, the text turns red,
            // shows last chance and the loop ends.
            if (instaDressEvent.RemainingDay < 1)
            {
                dt = instaDressEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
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
            else if (instaDressEvent.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), instaDressEvent.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = instaDressEvent.RemainingDay;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private void OnScroll (tk2dUIScrollableArea area)
    {
        m_checkScroll = true;
        // Each scroll event restarts a 0.06 second window, so the flag clears about 0.06 seconds
        // after the last scroll event.
        m_checkTime = 0.06f;
    }

    private IEnumerator CheckIfScrollingStop()
    {
        while(true)
        {
            if(m_checkScroll)
            {
                // Counts the window down by frame time, every frame, while the pop-up is active.
                m_checkTime -= Time.deltaTime;
                if(m_checkTime < 0)
                {
                    m_checkScroll = false;
                }
            }

            yield return null;
        }
    }
}
