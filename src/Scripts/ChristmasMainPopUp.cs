/*
 * Runs the Christmas event popup: a cookie-currency header, two tabs (new collection and past
 * years) and an intro panel shown before the main content. Init destroys the popup unless the
 * event is active, fetches the cookie mission and builds the item UIs, then hides it until Open.
 * Open starts a countdown coroutine and may play the intro, while UpdateMainContent redraws from
 * the mission state. UpdateMainContent is called by the tab setter, Open, Focus and every purchase
 * callback. Once the event is past its grace period, closing is routed to a last-chance popup.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class ChristmasMainPopUp : PopUpBase
{
    public enum TAB_TYPE
    {
        NewCollection,
        PastYears,
    }

    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_contentPanel;
    public TabButton[] m_tabButtons;

    [Header("Intro Anya Panel")]
    public AvatarCustomController[] m_customSpineList;
    public SpriteRenderer m_introBgSprite;
    /// <summary>
    /// Set only when the intro background fade finishes; it is never reset, so later intros accept
    /// Continue at once.
    /// </summary>
    bool m_canClickContinue;
    /// <summary>
    /// Held only on this instance and set by OnClickContinue, so the intro shows on each Open until
    /// the player continues.
    /// </summary>
    bool m_introChristmasDress;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_cookieTxt;
    public tk2dTextMesh m_receiveCookieTxt;
    public tk2dTextMesh m_cookieLvlTxt;
    public CommonButton m_upgradeCookieButton;

    [Header("Past Year Collection Panel")]
    public GameObject m_pastYearPanel;
    public EventDressItemUI[] m_eventDressItemList;

    [Header("New Collection Panel")]
    public GameObject m_newCollectionPanel;

    public EventDressSetItemUI m_elfDressSetItemUI;
    public EvtMiniChestItemUI m_miniChestItemUI;

    TAB_TYPE m_currTab;

    public EvtChristmasCollectCookie m_eventMission;
    Tween m_updateTween;

    /// <summary>
    /// The setter expects at least two tab buttons: index 0 belongs to NewCollection and index 1 to
    /// PastYears. Each set also redraws the content, so m_eventMission must already be assigned.
    /// </summary>
    public TAB_TYPE CurrTab
    {
        get
        {
            return m_currTab;
        }

        set
        {
            m_currTab = value;

            if (m_currTab == TAB_TYPE.NewCollection)
            {
                m_newCollectionPanel.SetActive(true);
                m_pastYearPanel.SetActive(false);

                m_tabButtons[0].EnableButton(true);
                m_tabButtons[1].EnableButton(false);
            }
            else if (m_currTab == TAB_TYPE.PastYears)
            {
                m_newCollectionPanel.SetActive(false);
                m_pastYearPanel.SetActive(true);

                m_tabButtons[0].EnableButton(false);
                m_tabButtons[1].EnableButton(true);
            }

            UpdateMainContent();
        }
    }

    // Use this for initialization
    public override void Init()
    {
        // Outside the event the popup removes itself, so the methods below can assume the event
        // exists.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission eventMission;

        // m_eventMission is filled only if the manager has this mission; UpdateMainContent and the
        // click handlers use it without a check.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
        {
            m_eventMission = eventMission as EvtChristmasCollectCookie;
        }

        m_upgradeCookieButton.Init();

        for (int x = 0; x < m_tabButtons.Length; ++x)
            m_tabButtons[x].Init();

        PopulateContent();

        // Must come after the mission lookup and PopulateContent, because the setter calls
        // UpdateMainContent.
        CurrTab = TAB_TYPE.NewCollection;

        // PopulateContent leaves the object active, so it is switched off here to keep the popup
        // hidden until Open.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateMainContent();
        // Unity stops this coroutine when the object is deactivated in Close, so each Open starts
        // a fresh countdown.
        StartCoroutine(TimeUpdate());

        if (!m_introChristmasDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CHRISTMAS_2019"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            for (int i = 0; i < m_customSpineList.Length; ++i)
            {
                m_customSpineList[i].Init();
            }

            // The background alpha is reset to 0 so the 2-second OutSine fade to 1 restarts on
            // each intro. Continue is unlocked only when that fade completes.
            Color C = m_introBgSprite.color;
            C.a = 0f;
            m_introBgSprite.color = C;

            DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1f, 2f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                m_canClickContinue = true;
            });
        }
        else
        {
            m_contentPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
        }
    }

    public override void Focus()
    {
        UpdateMainContent();
    }

    public override bool Close()
    {
        // Past the grace period the first close is turned into the last-chance popup and refused.
        // Once the mission has m_shownLastChance set, the close goes through.
        if (!m_eventMission.m_shownLastChance && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CHRISTMAS_2019") == false)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
            return false;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        // The refresh is passed as a callback, so the UI updates only when the mission reports the
        // purchase finished.
        m_eventMission.BuyEventDressSet(dressId, withDiamond, delegate { UpdateMainContent(); });
    }

    void OnClickViewDress(DressData dressData)
    {
        ManagerBase<StageManagerUI>.Instance.DisplayChristmasMainDetailUI(dressData, StageManagerUI.POP_STYLE.Stack);
    }

    void OnClickPurchaseDress(bool withDiamond, int dressId)
    {

    }

    void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, delegate { UpdateMainContent(); });
    }

    public void OnClickNewCollection()
    {
        CurrTab = TAB_TYPE.NewCollection;
    }

    public void OnClickPastYears()
    {
        CurrTab = TAB_TYPE.PastYears;
    }

    public void OnClickUpgradeCookie()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayChristmasCookieUpgradePopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickClose()
    {
        // Unlike Close, this does not check m_shownLastChance: past the grace period every click
        // opens the last-chance popup and never calls ClosePopUp.
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CHRISTMAS_2019") == false)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickContinue()
    {
        // Ignored until the intro fade has finished.
        if (!m_canClickContinue)
        {
            return;
        }

        if (m_introAnyaPanel == null)
            return;

        m_introChristmasDress = true;
        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    private void PopulateContent()
    {
        gameObject.SetActive(true);

        m_elfDressSetItemUI.Init(OnClickPurchaseDressSet);
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);

        for (int i = 0; i < m_eventDressItemList.Length; ++i)
        {
            m_eventDressItemList[i].Init(OnClickViewDress);
        }
    }

    void UpdateMainContent()
    {
        m_cookieTxt.text = m_eventMission.m_cookiePoints.ToString();
        m_cookieLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_cookieLvl);
        // The reward line shows what the current cookie level yields, with false as the second
        // argument of GetCookiePointAmount.
        m_receiveCookieTxt.text = string.Format(Language.Get("event_christmascollection_currency_lvl", "Events"), m_eventMission.GetCookiePointAmount((int) m_eventMission.m_cookieLvl, false));

        // At max level the upgrade button is disabled and labelled with the max text; otherwise it
        // is enabled with the upgrade label.
        if (m_eventMission.IsMaxCookieLvl)
        {
            m_upgradeCookieButton.EnableButton(false, true);
            m_upgradeCookieButton.SetText(Language.Get("ui_text_max", "Game"), 0);
        }
        else
        {
            m_upgradeCookieButton.EnableButton(true, true);
            m_upgradeCookieButton.SetText(Language.Get("ui_text_upgrade", "Game"), 0);
        }

        // Only the visible tab's items are refreshed; the hidden tab is redrawn when the setter
        // switches to it. Cookie points are cast to int before being passed on.
        if (m_currTab == TAB_TYPE.NewCollection)
        {
            m_elfDressSetItemUI.UpdateContent((int)m_eventMission.m_cookiePoints, m_eventMission.GetDressSetDiamondPrice, 500);
            m_miniChestItemUI.UpdateContent((int)m_eventMission.m_cookiePoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(), (int)m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());

            m_receiveCookieTxt.text = string.Format(Language.Get("event_christmascollection_currency_lvl", "Events"), m_eventMission.GetCookiePointAmount((int)m_eventMission.m_cookieLvl, false));
        }

        if (m_currTab == TAB_TYPE.PastYears)
        {
            for (int i = 0; i < m_eventDressItemList.Length; ++i)
            {
                m_eventDressItemList[i].UpdateContent(150);
            }
        }
    }

    public void Cheat_GetCookie()
    {
    }

    IEnumerator TimeUpdate()
    {
        GameEventManager.Event christmasEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("CHRISTMAS_2019");

        // Without the event record the label turns red with the last-chance text, and no countdown
        // runs.
        if (christmasEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");

        // Polls every frame until server time is synced, so the remaining time is never measured
        // against unsynced time.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        TimeSpan dt = christmasEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        int dayRemain = christmasEvent.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft", "Game");
        string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), christmasEvent.RemainingDay);
        string format = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        // Ticks once a second. With a day or more left, the label changes only when the day count
        // changes. Under a day it shows hours, minutes and seconds to the grace date, e.g. 3h 5m
        // 9s left gives "03:05:09". When that reaches zero it shows the red last-chance text and
        // ends.
        while (true)
        {
            if (christmasEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
                break;
            }

            if (christmasEvent.RemainingDay < 1)
            {
                dt = christmasEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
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
                if (christmasEvent.RemainingDay != dayRemain)
                {
                    timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), christmasEvent.RemainingDay);
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                    dayRemain = christmasEvent.RemainingDay;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

}
