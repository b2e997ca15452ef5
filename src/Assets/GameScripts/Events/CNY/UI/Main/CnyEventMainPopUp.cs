/*
 * Runs the main event pop-up: a first-visit intro panel, a countdown to the event's grace date,
 * the player's points and rocket level, and two tabs for the new collection and past-year dresses.
 * Init looks up the event mission, wires the item callbacks through PopulateContent and selects
 * the first tab. Setting CurrTab swaps the panels and calls UpdateMainContent. Open, Focus and
 * every purchase callback also call UpdateMainContent, which refreshes the display from the
 * mission. Once the event has left its pre-grace window, Close refuses to close until a
 * last-chance pop-up has been shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CnyEventMainPopUp : PopUpBase
{
    // === Enums n Types ===
    public enum TAB_TYPE
    {
        NewCollection = 0,
        PastYears
    }

    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_contentPanel;
    /// <summary>
    /// Index 0 is the new-collection tab and index 1 is past years, matching TAB_TYPE;
    /// m_tabReminders uses the same order.
    /// </summary>
    public TabButton[] m_tabButtons;
    public ReminderUIScript[] m_tabReminders;

    [Header("Intro Anya Panel")]
    public AvatarCustomController[] m_customSpineList;
    public SpriteRenderer m_introBgSprite;

    // UI States
    private bool m_canClickContinue;
    /// <summary>
    /// Set when Continue dismisses the intro, so later Opens of this instance skip the intro.
    /// </summary>
    private bool m_introDress;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_pointTxt;
    public tk2dTextMesh m_receivePointTxt;
    public tk2dTextMesh m_pointLvlTxt;
    public CommonButton m_upgradePointButton;

    [Header("Past Year Collection Panel")]
    public GameObject m_pastYearPanel;
    public EventDressItemUI[] m_eventDressItemList;

    [Header("New Collection Panel")]
    public GameObject m_newCollectionPanel;
    public EventDressSetItemUI m_mouseDressSetItemUI;
    public EvtMiniChestItemUI m_miniChestItemUI;

    // === Privates ===
    private TAB_TYPE m_currTab;
    public TAB_TYPE CurrTab
    {
        get { return m_currTab; }
        // Every assignment, even one to the current tab, swaps the panels, enables the selected
        // tab's button, disables the other and refreshes the content.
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

    public EvtCnyCollectPackets m_eventMission;
    private Tween m_updateTween;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission missionCheck;
        // The `as` cast leaves m_eventMission null if the stored mission has another type; the
        // code below reads it without a check.
        var isExist = ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out missionCheck);
        if (isExist)
        {
            m_eventMission = missionCheck as EvtCnyCollectPackets;
        }

        m_upgradePointButton.Init();

        for (int a = 0; a < m_tabButtons.Length; a++)
        {
            m_tabButtons[a].Init();
        }

        // PopulateContent switches the object on before initialising the item UIs, and the end of
        // Init switches it off again.
        PopulateContent();

        for (int a = 0; a < m_tabReminders.Length; a++)
        {
            m_tabReminders[a].gameObject.SetActive(false);
        }

        // Assigning the tab runs UpdateMainContent, so the mission must already be set at this
        // point.
        CurrTab = TAB_TYPE.NewCollection;

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);
        UpdateMainContent();
        // Started on each Open; the coroutine updates the countdown text about once a second.
        StartCoroutine(TimeUpdate());

        // The intro shows only while it has not been dismissed in this instance and the event is
        // still before its grace period.
        if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CNY_2020"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);
            for (int a = 0; a < m_customSpineList.Length; a++)
            {
                m_customSpineList[a].Init();
            }

            // The intro background starts fully transparent and fades to opaque over 2 seconds
            // with OutSine easing; Continue is ignored until the fade completes.
            Color spriteColor = m_introBgSprite.color;
            spriteColor.a = 0;
            m_introBgSprite.color = spriteColor;

            DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1, 2).SetEase(Ease.OutSine).OnComplete(() =>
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
        // Past the pre-grace window, if the last-chance pop-up has not been shown, closing is
        // refused and that pop-up is stacked instead. Returning false tells the caller this pop-up
        // stayed open.
        if (!m_eventMission.m_shownLastChance && !MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CNY_2020"))
        {
            StageManagerUI.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
            return false;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);
        return true;
    }

    public void ActivateTabReminders(TAB_TYPE tabType)
    {
        if (tabType == TAB_TYPE.NewCollection)
        {
            m_tabReminders[0].ActivateReminder();
        }
        else if (tabType == TAB_TYPE.PastYears)
        {
            m_tabReminders[1].ActivateReminder();
        }
    }

    public void DeactivateTabReminders()
    {
        for (int a = 0; a < m_tabReminders.Length; a++)
        {
            m_tabReminders[a].DeactivateReminder();
        }
    }

    #region OnClicks
    /// <summary>
    /// Bound as the dress-set item's callback in PopulateContent; the mission's completion callback
    /// refreshes the whole pop-up.
    /// </summary>
    private void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        m_eventMission.BuyEventDressSet(dressId, withDiamond, () =>
        {
            UpdateMainContent();
        });
    }

    /// <summary>
    /// Opens the detail pop-up for the chosen past-year dress, stacked on top of this one.
    /// </summary>
    private void OnClickViewDress(DressData dressData)
    {
        StageManagerUI.Instance.DisplayCnyEvtDetailUI(dressData, StageManagerUI.POP_STYLE.Stack);
    }

    private void OnClickPurchaseDress(bool withDiamond, int dressId)
    {
    }

    private void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, () =>
        {
            UpdateMainContent();
        });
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
        StageManagerUI.Instance.DisplayCnyRocketUpgradePopUp(StageManagerUI.POP_STYLE.Stack);
    }


    public void OnClickClose()
    {
        // Unlike Close, this ignores m_shownLastChance: past the pre-grace window it stacks the
        // last-chance pop-up on every tap and does not close.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CNY_2020"))
        {
            StageManagerUI.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        StageManagerUI.Instance.ClosePopUp();
    }

    public void OnClickContinue()
    {
        // Taps made before the background fade finishes are ignored.
        if (!m_canClickContinue) return;
        if (m_introAnyaPanel == null) return;

        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    #endregion

    private void PopulateContent()
    {
        gameObject.SetActive(true);
        m_mouseDressSetItemUI.Init(OnClickPurchaseDressSet);
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);
        for (int a = 0; a < m_eventDressItemList.Length; a++)
        {
            m_eventDressItemList[a].Init(OnClickViewDress);
        }
    }

    private void UpdateMainContent()
    {
        m_pointTxt.text = m_eventMission.m_packetPoints.ToString();
        m_pointLvlTxt.text = string.Format(Language.Get("ui_textformat_level"), m_eventMission.m_fireRocketLvl);
        // Shows how many points the current rocket level grants, using GetPointAmount with the
        // level cast to int.
        m_receivePointTxt.text = string.Format(Language.Get("event_cny_currency_lvl", "Events"), m_eventMission.GetPointAmount((int)m_eventMission.m_fireRocketLvl));

        // At max rocket level the upgrade button is disabled and labelled max; otherwise it is
        // enabled and labelled upgrade.
        if (m_eventMission.IsMaxFireRocketLvl)
        {
            m_upgradePointButton.EnableButton(false, true);
            m_upgradePointButton.SetText(Language.Get("ui_text_max"), 0);
        }
        else
        {
            m_upgradePointButton.EnableButton(true, true);
            m_upgradePointButton.SetText(Language.Get("ui_text_upgrade"), 0);
        }

        // Only the visible tab's items are refreshed; the hidden tab is updated when CurrTab
        // switches to it.
        if (m_currTab == TAB_TYPE.NewCollection)
        {
            m_mouseDressSetItemUI.UpdateContent(m_eventMission.m_packetPoints, m_eventMission.GetDressSetDiamondPrice, 500);
            m_miniChestItemUI.UpdateContent(m_eventMission.m_packetPoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(), (int)m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());

            m_receivePointTxt.text = string.Format(Language.Get("event_cny_currency_lvl", "Events"), m_eventMission.GetPointAmount((int)m_eventMission.m_fireRocketLvl));
        }
        if (m_currTab == TAB_TYPE.PastYears)
        {
            for (int a = 0; a < m_eventDressItemList.Length; a++)
            {
                m_eventDressItemList[a].UpdateContent(150);
            }
        }
    }

    public void Cheat_GetCookie()
    {

    }

    private IEnumerator TimeUpdate()
    {
        // If no event is found, the label goes straight to the red last-chance text and the
        // coroutine ends.
        var missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("CNY_2020");
        if (missionEvt == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }
        m_timeLeftTxt.text = Language.Get("ui_text_syncing");
        // Wait if server time not sync yet
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }
        // Days remaining and the localized label and format are read once; dayRemain holds the
        // last count shown so the loop can detect a change.
        TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = missionEvt.RemainingDay;
        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
        while (true)
        {
            if (missionEvt == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }

            // With at least one day left, the loop only rewrites the label when the day count
            // changes. Below one day it counts down in hours, minutes and seconds instead.
            if (missionEvt.RemainingDay < 1) // Start the countdown until grace date
            {
                dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0)
                {
                    // Each part is padded to two digits; for example, 3 h 5 min 9 s left shows as
                    // 03:05:09.
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"),
                        dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                // Last chance
                else
                {
                    // When the grace date is reached, the label turns red, shows the last-chance
                    // text and the loop stops updating.
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else if (missionEvt.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = missionEvt.RemainingDay;
            }
            // Ticks once per second.
            yield return new WaitForSeconds(1f);
        }
    }
}
