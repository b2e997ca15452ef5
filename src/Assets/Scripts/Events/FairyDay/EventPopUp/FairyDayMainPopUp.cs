/*
 * Runs the event pop-up. Init binds the wand mission and gives each item UI its purchase handler.
 * Open shows a one-time intro panel before the grace period, or else the main panel. SetTab
 * switches between the Event and Premium panels and refreshes through UpdateContent, which fills
 * the shared top bar and then the active tab. A coroutine started on each Open keeps the time-left
 * label current until the grace date. Closing after the grace period has begun goes through a
 * last-chance pop-up that can convert leftover tokens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using DG.Tweening;

public class FairyDayMainPopUp : PopUpBase
{
    /// <summary>
    /// Selects the visible panel. m_currTab keeps its value between closes, so Open's
    /// SetTab(m_currTab) restores the last tab; the default is Event (0).
    /// </summary>
    public enum TAB_TYPE
    {
        Event = 0,
        Premium
    }

    private TAB_TYPE m_currTab;

    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_mainPanel;
    public GameObject m_eventPanel;
    public GameObject m_eventItemParentGo;
    public GameObject m_premiumPanel;

    [Header("Tab Button")]
    public TabButton m_eventTabBtn;
    public TabButton m_premiumTabBtn;
    public tk2dBaseSprite m_tabLineSprite;

    [Header("Intro Anya Panel")]
    public AvatarCustomController[] m_customSpineList;
    public SpriteRenderer m_introBgSprite;

    /// <summary>
    /// m_canClickContinue becomes true only when the intro background fade completes. m_introDress
    /// records that the intro was dismissed, so later Opens skip it.
    /// </summary>
    private bool m_canClickContinue;
    private bool m_introDress;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_tokenPointTxt;
    public tk2dTextMesh m_wandLvlTxt;
    public tk2dTextMesh m_receiveWandTxt;
    public CommonButton m_upgradeWandButton;

    [Header("Event Panel")]
    public tk2dUIScrollableArea m_eventScrollableArea;
    public EventDressSetItemUI m_dressSetItemUI;
    public EvtMiniChestItemUI m_miniChestItemUI;
    public GameObject m_iapClickablePanel;
    public tk2dTextMesh m_iapDressNameTxt;
    public tk2dTextMesh m_iapDressPriceTxt;

    [Header("Premium Panel")]
    public EventIAPDressItemUI m_iapDressSetItemUI;
    public EventStaffBundleItemUI m_eventStaffBundleItemUI;
    public EventBundleItemUI m_eventBundleItemUI;

    [Header("Material Shop")]
    public FairyDayMaterialShopPanel m_evtMaterialShopPanel;

    [Header("Sprites")]
    public tk2dSpriteData m_tokenSprite;
    public EventIAPDressItemUI m_miniPopUpIapDressSet;

    private EvtFairyDayCollectWand m_eventMission;
    /// <summary>
    /// Makes ArrangeEventUIItem measure the scroll content only once. An IAP dress purchase clears
    /// it, so the next event refresh measures the changed layout again.
    /// </summary>
    private bool m_arrangeEventUIItemFlag;

    /// <summary>
    /// If the event is not active, the pop-up destroys itself and no other setup runs.
    /// </summary>
    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        // m_eventMission is read directly by the refresh, timer and purchase methods, so this
        // lookup must succeed for the pop-up to work.
        EventMission mission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand, out mission))
        {
            m_eventMission = mission as EvtFairyDayCollectWand;
        }

        m_upgradeWandButton.Init();
        m_eventTabBtn.Init();
        m_premiumTabBtn.Init();

        // Each item UI gets the handler it calls when tapped. The mini pop-up dress item and the
        // premium-tab dress item both route to OnClickPurchaseIapDress.
        m_dressSetItemUI.Init(OnClickPurchaseDressSet);
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);
        m_miniPopUpIapDressSet.Init(OnClickPurchaseIapDress);
        m_iapDressSetItemUI.Init(OnClickPurchaseIapDress);

        m_eventStaffBundleItemUI.Init(OnClickPurchaseStaffBundle);
        m_eventBundleItemUI.Init(OnClickPurchaseEventBundle);

        // The event-panel banner copies its name from the mini pop-up dress item. That item is
        // then hidden until OnClickIapPanel shows it.
        m_iapDressNameTxt.text = m_miniPopUpIapDressSet.m_dressSetNameTxt.text;
        m_miniPopUpIapDressSet.gameObject.SetActive(false);

        m_evtMaterialShopPanel.Init(m_eventMission);

        // Stays hidden until Open activates it.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        StartCoroutine(TimeUpdate());

        // The intro shows only while the event is before its grace period and only until
        // OnClickContinue has run once.
        if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("FAIRY_DAY_2020"))
        {
            m_mainPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            for (int i = 0; i < m_customSpineList.Length; i++)
            {
                m_customSpineList[i].Init();
            }

            // The background starts fully transparent and fades to opaque over 2 seconds with
            // OutSine easing. Continue is ignored until the fade completes.
            Color bgCol = m_introBgSprite.color;
            bgCol.a = 0;
            m_introBgSprite.color = bgCol;
            DG.Tweening.DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1f, 2f)
                .SetEase(DG.Tweening.Ease.OutSine).OnComplete(delegate { m_canClickContinue = true; });
        }
        else
        {
            m_mainPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
            // SetTab also runs UpdateContent, so the reopened tab shows current mission state.
            SetTab(m_currTab);
        }
    }

    /// <summary>
    /// Re-reads mission state into the labels without changing the tab.
    /// </summary>
    public override void Focus()
    {
        UpdateContent();
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Shows the chosen panel, enables its tab button and disables the other one, then refreshes.
    /// </summary>
    private void SetTab(TAB_TYPE tabType)
    {
        m_currTab = tabType;

        if (m_currTab == TAB_TYPE.Event)
        {
            m_eventPanel.SetActive(true);
            m_premiumPanel.SetActive(false);

            m_eventTabBtn.EnableButton(true);
            m_premiumTabBtn.EnableButton(false);
        }
        else if (m_currTab == TAB_TYPE.Premium)
        {
            m_eventPanel.SetActive(false);
            m_premiumPanel.SetActive(true);

            m_eventTabBtn.EnableButton(false);
            m_premiumTabBtn.EnableButton(true);
        }

        UpdateContent();
    }

    /// <summary>
    /// Sets the scroll area's content length from its measured content, once per layout change.
    /// </summary>
    private void ArrangeEventUIItem()
    {
        if (!m_arrangeEventUIItemFlag)
        {
            m_eventScrollableArea.ContentLength = m_eventScrollableArea.MeasureContentLength();
            m_arrangeEventUIItemFlag = true;
        }
    }

    private void UpdateContent()
    {
        // The top bar is shared by both tabs, so it refreshes whatever m_currTab is. The second
        // line shows the tokens granted at the current wand level.
        m_wandLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_wandLvl);
        m_receiveWandTxt.text = string.Format(Language.Get("event_fairy_currency_lvl", "Events"), m_eventMission.GetTokenAmount((int)m_eventMission.m_wandLvl));

        // At max level the upgrade button is disabled and relabelled; below max it is enabled with
        // the upgrade label.
        if (m_eventMission.IsMaxWandLvl)
        {
            m_upgradeWandButton.EnableButton(false, true);
            m_upgradeWandButton.SetText(Language.Get("ui_text_max", "Game"));
        }
        else
        {
            m_upgradeWandButton.EnableButton(true, true);
            m_upgradeWandButton.SetText(Language.Get("ui_text_upgrade", "Game"));
        }

        if (m_currTab == TAB_TYPE.Event)
        {
            UpdateEventContent();
            // The tab underline takes the active tab button's enabled colour.
            m_tabLineSprite.color = m_eventTabBtn.m_spriteEnableColor;
        }
        else if (m_currTab == TAB_TYPE.Premium)
        {
            UpdateIAPContent();
            m_tabLineSprite.color = m_premiumTabBtn.m_spriteEnableColor;
        }
    }

    private void UpdateEventContent()
    {
        m_tokenPointTxt.text = m_eventMission.m_tokenPoints.ToString();

        m_miniChestItemUI.UpdateContent((int)m_eventMission.m_tokenPoints,
            m_eventMission.GetMiniChestDiamondPrice,
            m_eventMission.GetMiniChestPrice(),
            (int)m_eventMission.m_miniChestLvl,
            m_eventMission.GetMiniChestData());

        m_dressSetItemUI.UpdateContent((int)m_eventMission.m_tokenPoints,
            m_eventMission.GetDressSetDiamondPrice,
            m_eventMission.DressSetTokenCost);

        m_evtMaterialShopPanel.UpdateMaterialItemUI();

        // The price text comes from the shop entry for the mini pop-up's product id, formatted by
        // the store item.
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(m_miniPopUpIapDressSet.m_productIdentifier);
        m_iapDressPriceTxt.text = item.FormattedPrice;

        // Until the IAP dress is bought, the clickable banner shows and the item group sits at
        // local Y 0. After the purchase the banner hides and the group moves to local Y 0.73.
        if (!m_eventMission.IsIapDressPurchased)
        {
            m_eventItemParentGo.transform.SetLocalPositionY(0f);
            m_iapClickablePanel.gameObject.SetActive(true);
        }
        else
        {
            m_eventItemParentGo.transform.SetLocalPositionY(.73f);
            m_iapClickablePanel.gameObject.SetActive(false);
        }

        // Runs after the item group has been repositioned, so the measurement sees its final
        // layout.
        ArrangeEventUIItem();
    }

    /// <summary>
    /// The premium items receive the mission's purchased flags for the staff chest and the bundle.
    /// </summary>
    private void UpdateIAPContent()
    {
        m_iapDressSetItemUI.UpdateContent();
        m_eventStaffBundleItemUI.UpdateContent((bool)m_eventMission.m_eventStaffChestPurchased);
        m_eventBundleItemUI.UpdateContent((bool)m_eventMission.m_eventBundlePurchased);
    }

    /// <summary>
    /// Shows the red last-chance label at once if the event is not found. Otherwise it waits for
    /// server time sync, shows the remaining days, and then checks once per second. Below one day
    /// it counts down hh:mm:ss to the grace date, then switches to the red last-chance label and
    /// stops. At one day or more it rewrites the label only when the day count changes.
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("FAIRY_DAY_2020");

        if (missionEvt == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }


        m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");

        // Polls once per frame, because the countdown is measured against server time.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            yield return null;

        System.TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        int dayRemain = missionEvt.RemainingDay;
        string labelStr = Language.Get("ui_text_timeleft", "Game");
        string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
        string format = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (missionEvt == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
                break;
            }
            else if (missionEvt.RemainingDay < 1)
            {
                dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0)
                {
                    // Example: 5 h 3 m 9 s left gives "05:03:09" after the time-left label.
                    timeStr = string.Format("{0}:{1}:{2}", new object[3] { dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00") });
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
                    break;
                }

            }
            else if (missionEvt.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = missionEvt.RemainingDay;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Offers token conversion only when at least one token is left. The pop-up gets the token
    /// count, the converted amount and ConvertLightSeed as its action.
    /// </summary>
    private void DisplayConvertTokenPopup()
    {
        if (m_eventMission.m_tokenPoints >= 1)
        {
            string eventName = Language.Get("event_fairy_currency_name", "Events");
            StageManagerUI.Instance.DisplayEventConvertTokenPopup(
                (int)m_eventMission.m_tokenPoints,
                (int)m_eventMission.ConvertedLightSeed,
                m_tokenSprite,
                eventName,
                m_eventMission.ConvertLightSeed);
        }
    }

    public void OnClickUpgradeWand()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayFairyDayWandUpgradePopUp();
    }

    /// <summary>
    /// Ignored until the intro fade finishes. Leaving the intro marks it as seen and always opens
    /// the Event tab.
    /// </summary>
    public void OnClickContinue()
    {
        if (!m_canClickContinue)
            return;

        if (m_introAnyaPanel == null)
            return;

        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_mainPanel.SetActive(true);
        SetTab(TAB_TYPE.Event);
    }

    /// <summary>
    /// Both token purchases refresh the event tab in their completion callback.
    /// </summary>
    private void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        m_eventMission.BuyEventDressSet(dressId, withDiamond, () => UpdateEventContent());
    }

    private void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, () => UpdateEventContent());
    }

    /// <summary>
    /// When the store purchase completes, this sends the receipt data to analytics, hides the mini
    /// pop-up and clears the layout flag, so the next event refresh measures the scroll area again.
    /// </summary>
    public void OnClickPurchaseIapDress(string productId, ShopCartType cartType)
    {
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);

        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId
            , (string[] receiptValidationData) =>
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
                OnClickCloseIapPanel();
                m_arrangeEventUIItemFlag = false;
            }
        );
    }

    /// <summary>
    /// Same store flow as the dress; on success it records the staff chest purchase on the mission.
    /// </summary>
    public void OnClickPurchaseStaffBundle(string productId, ShopCartType cartType)
    {
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);

        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId
            , (string[] receiptValidationData) =>
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
                m_eventMission.PurchaseIAPStaffChest();
            }
        );
    }

    /// <summary>
    /// Same store flow; on success it records the bundle purchase on the mission.
    /// </summary>
    public void OnClickPurchaseEventBundle(string productId, ShopCartType cartType)
    {
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);

        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId
            , (string[] receiptValidationData) =>
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
                m_eventMission.PurchaseIAPBundle();
            }
        );
    }

    /// <summary>
    /// Refreshes the mini pop-up's content each time it is shown.
    /// </summary>
    public void OnClickIapPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        m_miniPopUpIapDressSet.gameObject.SetActive(true);
        m_miniPopUpIapDressSet.UpdateContent();
    }

    public void OnClickCloseIapPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        m_miniPopUpIapDressSet.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays a different sound when the tap is on the tab that is already active, but it still
    /// calls SetTab, which refreshes the content.
    /// </summary>
    public void OnClickEventTab()
    {
        if (m_currTab == TAB_TYPE.Event)
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
        else
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);

        SetTab(TAB_TYPE.Event);
    }

    public void OnClickPremiumTab()
    {
        if (m_currTab == TAB_TYPE.Premium)
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
        else
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);

        SetTab(TAB_TYPE.Premium);
    }

    /// <summary>
    /// Once the event is no longer before its grace period, closing shows the last-chance pop-up
    /// with DisplayConvertTokenPopup as its follow-up instead of closing directly.
    /// </summary>
    public void OnClickClose()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("FAIRY_DAY_2020"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, DisplayConvertTokenPopup);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }
}
