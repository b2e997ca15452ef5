/*
 * Drives the popup for the summer fruit-collecting event, reading all its state from the event
 * mission that Init looks up. Init wires every item widget to a purchase callback here, then hides
 * the popup. Open subscribes to token updates and starts the countdown coroutine. It then shows
 * either a one-time intro panel or the main panel. From the main panel, SetTab and Focus funnel
 * into UpdateContent, which refreshes the shared header and then only the active tab. Close must
 * pair with each Open so the token handler is removed. Purchases go either through the mission
 * (tokens or diamonds) or through ShopManager (store purchases), and their callbacks refresh or
 * reset parts of the UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class SummerDayMainPopUp : PopUpBase
{
    public enum TAB_TYPE
    {
        Event,
        Premium,
    }

    /// <summary>
    /// Starts as Event, the enum's first value, so the first SetTab from Open shows the event tab;
    /// afterwards it keeps the last chosen tab across Open and Close.
    /// </summary>
    TAB_TYPE m_currTab;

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
    /// Stays false until the intro background fade-in completes, so OnClickContinue ignores taps
    /// during the fade; nothing resets it afterwards.
    /// </summary>
    bool m_canClickContinue = false;

    /// <summary>
    /// Set by OnClickContinue, so later Opens on this instance skip the intro panel and go straight
    /// to the main panel.
    /// </summary>
    bool m_introDress = false;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_tokenPointTxt;
    public tk2dTextMesh m_tokenLvlTxt;
    public tk2dTextMesh m_receiveTokenTxt;
    public CommonButton m_upgradeTokenButton;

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
    public EventIAPDressItemUI m_miniPopUpIapDressSet;

    [Header("Material Shop")]
    public EventMaterialShopPanel m_evtMaterialShopPanel;

    [Header("Sprites")]
    public tk2dSpriteData m_tokenSprite;

    /// <summary>
    /// Shared source of token points, levels, prices and purchase flags for every update method and
    /// purchase callback below.
    /// </summary>
    EvtSummerCollectFruit m_eventMission;

    /// <summary>
    /// Cleared after a store dress purchase so the next UpdateEventContent re-measures the scroll
    /// content, because that purchase changes the event list layout.
    /// </summary>
    bool m_arrangeEventUIItemFlag = false;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("SUMMER_2020"))
        {
            //destroy this if our event check fails, just here just to make sure!
            Destroy(gameObject);
            return;
        }

        EventMission out_event = null;
        // Every later method reads m_eventMission, so the rest of this popup relies on this lookup
        // succeeding.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtSummerCollectFruit, out out_event))
        {
            m_eventMission = out_event as EvtSummerCollectFruit;
        }

        m_upgradeTokenButton.Init();

        // Tab.
        m_eventTabBtn.Init();
        m_premiumTabBtn.Init();

        // Event panel.
        m_dressSetItemUI.Init(OnClickPurchaseDressSet);
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);
        m_miniPopUpIapDressSet.Init(OnClickPurchaseIapDress);
        m_evtMaterialShopPanel.Init(m_eventMission.GetEventMaterialBoughtList(), OnClickMaterialItemUI);

        // Premium panel.
        m_iapDressSetItemUI.Init(OnClickPurchaseIapDress);
        m_eventStaffBundleItemUI.Init(OnClickPurchaseStaffBundle);
        m_eventBundleItemUI.Init(OnClickPurchaseEventBundle);

        // IAP.
        m_iapDressNameTxt.text = m_miniPopUpIapDressSet.m_dressSetNameTxt.text;
        m_miniPopUpIapDressSet.gameObject.SetActive(false);
        // The popup stays hidden after setup until Open activates it.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Update token stuff.
        m_eventMission.m_onTokenUpdate += UpdateTokenInfo;

        // Deactivating the GameObject in Close stops this coroutine, so each Open starts a fresh
        // countdown.
        StartCoroutine(TimeUpdate());
        
        // The intro appears only before the grace period and only until the player has pressed
        // continue once on this instance.
        if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("SUMMER_2020"))
        {
            m_mainPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            for (int i = 0; i < m_customSpineList.Length; i++)
            {
                m_customSpineList[i].Init();
            }

            // Sets the background fully transparent first, so the tween below always fades from 0
            // to 1 over 2 seconds with an OutQuad ease, and only then enables continue.
            Color color = m_introBgSprite.color;
            color.a = 0;
            m_introBgSprite.color = color;

            DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1f ,2f).SetEase(Ease.OutQuad).OnComplete(() => { m_canClickContinue = true; });
        }
        else
        {
            m_mainPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
            SetTab(m_currTab);
        }
    }

    public override void Focus()
    {
        // Refreshes everything shown when the popup regains focus, for example after a stacked
        // purchase or upgrade popup closes.
        UpdateContent();
    }

    public override bool Close()
    {
        m_eventMission.m_onTokenUpdate -= UpdateTokenInfo;
        gameObject.SetActive(false);
        return true;
    }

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

        // Runs even when the tab is unchanged, so clicking the current tab still refreshes its
        // content.
        UpdateContent();
    }

    void ArrangeEventUIItem()
    {
        if (!m_arrangeEventUIItemFlag)
        {
            // Measures the content only once per flag reset, so repeated refreshes do not
            // re-measure an unchanged layout.
            m_eventScrollableArea.ContentLength = m_eventScrollableArea.MeasureContentLength();
            m_arrangeEventUIItemFlag = true;
        }
    }

    private void UpdateContent()
    {
        // Update common info.
        m_tokenLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_tokenLevel);
        // Shows how many tokens the current token level yields, by passing that level to
        // GetTokenAmount.
        m_receiveTokenTxt.text = string.Format(Language.Get("event_summer_currency_lvl", "Events"), m_eventMission.GetTokenAmount((int)m_eventMission.m_tokenLevel));

        // Event & Premium screen.
        if (m_eventMission.IsMaxTokenLvl)
        {
            // At max level the upgrade button is disabled and relabelled instead of hidden.
            m_upgradeTokenButton.EnableButton(false, true);
            m_upgradeTokenButton.SetText(Language.Get("ui_text_max", "Game"));
        }
        else
        {
            m_upgradeTokenButton.EnableButton(true, true);
            m_upgradeTokenButton.SetText(Language.Get("ui_text_upgrade", "Game"));
        }

        if (m_currTab == TAB_TYPE.Event)
        {
            UpdateEventContent();
            // The underline under the tabs takes the enabled colour of whichever tab is active.
            m_tabLineSprite.color = m_eventTabBtn.m_spriteEnableColor;
        }
        else if (m_currTab == TAB_TYPE.Premium)
        {
            UpdateIAPContent();
            m_tabLineSprite.color = m_premiumTabBtn.m_spriteEnableColor;
        }
    }

    void UpdateTokenInfo()
    {
        // Also runs as the mission's token-update handler while the popup is open, so only the
        // points label changes without a full refresh.
        m_tokenPointTxt.text = m_eventMission.m_tokenPoints.ToString();
    }

    void UpdateEventContent()
    {
        UpdateTokenInfo();
        // Item widgets get the current token points together with their prices, so each widget can
        // compare the two itself.
        m_miniChestItemUI.UpdateContent((int)m_eventMission.m_tokenPoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(), m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());
        m_dressSetItemUI.UpdateContent((int)m_eventMission.m_tokenPoints, m_eventMission.GetDressSetDiamondPrice, m_eventMission.DressSetTokenCost);

        m_evtMaterialShopPanel.UpdateMaterialItemUI(m_eventMission.MaxEpicMaterialStockCount, m_eventMission.MaxRareMaterialStockCount, m_eventMission.MaxNormalMaterialStockCount);

        // Update IAP Dress.
        ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(m_miniPopUpIapDressSet.m_productIdentifier);
        m_iapDressPriceTxt.text = shopItem.FormattedPrice;

        if (!m_eventMission.IsIapDressPurchased)
        {
            // While the store dress is unbought, the item list sits at y 0 below the clickable
            // banner; after purchase the banner is hidden and the list moves up to y 0.73 into its
            // space.
            m_eventItemParentGo.transform.SetLocalPositionY(0f);
            m_iapClickablePanel.gameObject.SetActive(true);
        }
        else
        {
            m_eventItemParentGo.transform.SetLocalPositionY(0.73f);
            m_iapClickablePanel.gameObject.SetActive(false);
        }

        // Measuring after the position change above keeps the scroll length matched to the current
        // layout.
        ArrangeEventUIItem();
    }

    void UpdateIAPContent()
    {
        m_iapDressSetItemUI.UpdateContent();
        // Bundle widgets read the mission's purchased flags, so they update only on the next
        // refresh after a purchase callback sets them.
        m_eventStaffBundleItemUI.UpdateContent(m_eventMission.m_eventStaffChestPurchased);
        m_eventBundleItemUI.UpdateContent(m_eventMission.m_eventBundlePurchased);
    }

    IEnumerator TimeUpdate()
    {
        var missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("SUMMER_2020");
        // With no event data the countdown is skipped and the last-chance text is shown in red.
        if (missionEvt == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing");

        // Waits a frame at a time until server time is synced, since the countdown is measured
        // against server UTC.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        var dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        var dayRemain = missionEvt.RemainingDay;

        var labelStr = Language.Get("ui_text_timeleft");
        var timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
        var format = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        // Ticks once a second and counts toward the grace date. With a day or more left it
        // rewrites the label only when the day count changes. Under one day it shows hours,
        // minutes and seconds, so 3h 5m 9s left reads "03:05:09". Once the grace date passes it
        // shows the red last-chance text and stops.
        while (true)
        {
            if (missionEvt == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }

            if (missionEvt.RemainingDay < 1)
            {
                dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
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

            yield return new WaitForSeconds(1);
        }
    }

    void DisplayConvertTokenPopup()
    {
        // Offers conversion only when there are leftover tokens; the mission's ConvertLightSeed is
        // handed over as the action the stacked popup runs.
        if (m_eventMission.m_tokenPoints > 0)
        {
            var seedName = Language.Get("event_summer_currency_name", "Events");
            ManagerBase<StageManagerUI>.Instance.DisplayEventConvertTokenPopup(
                (int)m_eventMission.m_tokenPoints, (int)m_eventMission.ConvertedLightSeed,
                m_tokenSprite, seedName, m_eventMission.ConvertLightSeed,
                StageManagerUI.POP_STYLE.Stack
            );
        }
    }

    #region ButtonCallback.
    public void OnClickUpgradeWand()
    {
        ManagerBase<StageManagerUI>.Instance.DisplaySummerDayTokenUpgradePopUp();
    }

    public void OnClickContinue()
    {
        if (!m_canClickContinue)
            return;

        if (m_introAnyaPanel == null)
            return;

        // Marks the intro as seen, then always lands on the event tab rather than the remembered
        // one.
        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_mainPanel.SetActive(true);
        SetTab(TAB_TYPE.Event);
    }

    void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        // The mission performs the purchase with diamonds or tokens and calls back here only on
        // completion, which then refreshes the event tab.
        m_eventMission.BuyEventDressSet(dressId, withDiamond, () =>
        {
            UpdateEventContent();
        });
    }

    void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, () =>
        {
            UpdateEventContent();
        });
    }

    /// <summary>
    /// Shared by the premium-tab dress widget and the event-tab mini popup; on a successful store
    /// purchase it logs analytics, hides the mini popup and requests a layout re-measure.
    /// </summary>
    public void OnClickPurchaseIapDress(string productId, ShopCartType cartType)
    {
        ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);

            OnClickCloseIapPanel();

            m_arrangeEventUIItemFlag = false;
        });
    }

    public void OnClickPurchaseStaffBundle(string productId, ShopCartType cartType)
    {
        ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
            // Grants the staff chest only after the store purchase callback has run, after
            // analytics is sent.
            m_eventMission.PurchaseIAPStaffChest();
        });
    }

    public void OnClickPurchaseEventBundle(string productId, ShopCartType cartType)
    {
        ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
            // Grants the event bundle only after the store purchase callback has run, after
            // analytics is sent.
            m_eventMission.PurchaseIAPBundle();
        });
    }

    public void OnClickMaterialItemUI(EventMaterialBought eventMaterialBought)
    {
        ManagerBase<StageManagerUI>.Instance.DisplaySummerDayMaterialDetailPopUp(eventMaterialBought.m_matData);
    }

    public void OnClickIapPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        m_miniPopUpIapDressSet.gameObject.SetActive(true);
        // The mini popup is refreshed each time it is shown, not only during Init.
        m_miniPopUpIapDressSet.UpdateContent();
    }

    public void OnClickCloseIapPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        m_miniPopUpIapDressSet.gameObject.SetActive(false);
    }

    public void OnClickEventTab()
    {
        if (m_currTab == TAB_TYPE.Event)
        {
            // Only the sound differs between re-clicking the active tab and switching; SetTab
            // always runs.
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        }

        SetTab(TAB_TYPE.Event);
    }

    public void OnClickPremiumTab()
    {
        if (m_currTab == TAB_TYPE.Premium)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        }

        SetTab(TAB_TYPE.Premium);
    }

    public void OnClickClose()
    {
        // Should show leftover popup.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("SUMMER_2020"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, DisplayConvertTokenPopup);
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
    #endregion
}
