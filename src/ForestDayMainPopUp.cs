/*
 * Runs the Forest Day event popup. It exists only while the FOREST_DAY_2020 event is active, and
 * it reads the acorn-collection mission once in Init. On each Open it refreshes the token count
 * and the mini chest and dress set offers from that mission. An intro panel whose background fades
 * in can hold back the content panel until Continue is clicked after the fade. A coroutine keeps
 * the time-left label current, and purchases from the two item widgets go through the mission,
 * which calls back to refresh the content.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ForestDayMainPopUp : PopUpBase {
    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_contentPanel;

    [Header("Intro Anya Panel")]
    public AvatarCustomController[] m_customSpineList;
    public SpriteRenderer m_introBgSprite;

    // Local
    private bool m_canClickContinue;
    /// <summary>
    /// Set by OnClickContinue and kept only in this instance, so a new instance starts with it
    /// false.
    /// </summary>
    private bool m_introDress;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_tokenPointTxt;


    [Header("Dress Panel")]
    public EventDressSetItemUI m_dressSetItemUI;

    public EvtMiniChestItemUI m_miniChestItemUI;


    private EvtForestDayCollectAcorn m_eventMission;

    private bool m_animIsPlaying;

    public override void Init()
    {
        // Nothing else in Init runs in that case, so m_eventMission stays unset.
        if (!GameEventManager.Instance.CheckEventIsActive("FOREST_DAY_2020")) {
            Destroy(gameObject);
            return;
        }

        EventMission mission;
        if (EventMissionManager.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtForestDayCollectAcorn, out mission)) {
            m_eventMission = mission as EvtForestDayCollectAcorn;
        }
        PopulateContent();

        // PopulateContent switched the object on while its children were set up, so this leaves it
        // hidden until Open.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateMainContent();
        StartCoroutine(TimeUpdate());

        // The intro shows only before the grace period begins and only until Continue has been
        // used once in this instance. Otherwise the content panel opens directly.
        if (!m_introDress && GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("FOREST_DAY_2020")) {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);
            foreach (var anyaSpine in m_customSpineList) {
                anyaSpine.Init();
            }

            // The background starts fully transparent and fades in over 2 seconds. Continue is
            // ignored until that fade completes.
            Color initCol = m_introBgSprite.color;
            initCol.a = 0f;
            m_introBgSprite.color = initCol;
            m_introBgSprite.DOFade(1f, 2f).SetEase(Ease.OutSine).OnComplete(() => {
                m_canClickContinue = true;
            });
        } else {
            m_contentPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
        }
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateContent()
    {
        gameObject.SetActive(true);

        // Init Dress Panel
        m_dressSetItemUI.Init(OnClickPurchaseDressSet);

        // Init Minchest Panel
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);
    }

    /// <summary>
    /// Reads prices, chest level and token points fresh from the mission each time, so the text
    /// stays right on every Open and after each purchase callback.
    /// </summary>
    private void UpdateMainContent()
    {
        // Update Points
        m_tokenPointTxt.text = string.Format($"{m_eventMission.m_tokenPoints}");

        m_miniChestItemUI.UpdateContent(m_eventMission.m_tokenPoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(), m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());

        m_dressSetItemUI.UpdateContent(m_eventMission.m_tokenPoints, m_eventMission.GetDressSetDiamondPrice, m_eventMission.DressSetTokenCost);
    }

    public void OnClickCheat()
    {
    }

    /// <summary>
    /// Restarted on every Open, and deactivating the object in Close stops it. With no event it
    /// shows the red last-chance text at once. Otherwise it waits for server time sync before
    /// showing a count of days.
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event missionEvt = GameEventManager.Instance.GetEvent("FOREST_DAY_2020");
        if (missionEvt == null) {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing");
        while (!TimeManager.Instance.IsServerTimeSync) {
            yield return null;
        }

        TimeSpan dt = missionEvt.m_graceDate - TimeManager.Instance.ServerUtcTime;
        int dayRemain = missionEvt.RemainingDay;
        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        // Ticks once a second. With one or more days left, the label is rewritten only when the
        // day count changes. Below one day it counts down to the grace date: for example, 5 h 3
        // min 9 s left shows 05:03:09. Once that reaches zero it turns red, shows last chance and
        // stops.
        while (true) {
            if (missionEvt == null) {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }

            if (missionEvt.RemainingDay < 1) {
                dt = missionEvt.m_graceDate - TimeManager.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0) {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                } else {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            } else if (missionEvt.RemainingDay != dayRemain) {
                timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = missionEvt.RemainingDay;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public void OnClickContinue()
    {
        // Clicks made during the background fade-in are dropped.
        if (!m_canClickContinue) {
            return;
        }

        if (m_introAnyaPanel == null) {
            return;
        }

        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    private void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        m_eventMission.BuyEventDressSet(dressId, withDiamond, delegate {
            UpdateMainContent();
        });
    }

    private void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, () => {
            UpdateMainContent();
        });
    }

    /// <summary>
    /// Before the grace period this closes the popup. After it, the last-chance popup for this
    /// mission is stacked instead.
    /// </summary>
    public void OnClickClose()
    {
        if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("FOREST_DAY_2020")) {
            StageManagerUI.Instance.ClosePopUp();
        }
        else {
            StageManagerUI.Instance.DisplayEventLastChancePopUp((EventMission)m_eventMission, StageManagerUI.POP_STYLE.Stack);
        }
    }
}
