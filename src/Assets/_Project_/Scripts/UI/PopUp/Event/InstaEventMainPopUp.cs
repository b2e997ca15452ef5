/*
 * Shows the event popup for the "INSTA_DRESS_2020" event mission. Init destroys the object if the
 * event is inactive. Otherwise it caches the EvtInstaDress mission, hands each item UI a purchase
 * callback from this class, and hides itself. Open subscribes to the mission's token event, starts
 * the countdown coroutine, and shows either the intro panel or the main panel on the remembered
 * tab. Tab changes, Focus and purchase completions all lead to UpdateContent, which refreshes the
 * shared header and then the active tab. Close removes the token handler, so Open and Close calls
 * need to stay paired.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class InstaEventMainPopUp : PopUpBase
{
    // ============================================ //
    // PRIVATE
    // ============================================ //

    // Attribute
    private TAB_TYPE m_currTab = TAB_TYPE.Event;

    // ============================================ //
    // PUBLIC
    // ============================================ //

    // Reference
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
    private bool m_canClickContinue;
    private bool m_introDress;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_tokenPointTxt;
    public tk2dTextMesh m_tokenLvlTxt;
    public tk2dTextMesh m_receiveTokenTxt;
    public CommonButton m_upgradeTokenButton;

    [Header("Event Panel")]
    public tk2dUIScrollableArea m_eventScrollableArea;
    public EventDressSetItemUI[] m_dressSetItemUI;
    public IconText[] m_dressSetFavCountTxt;
    public EventInstaDressItemUI[] m_dressItemUI;
    public IconText[] m_dressFavCountTxt;
    public EvtMiniChestItemUI m_miniChestItemUI;

    [Header("Premium Panel")]
    public EventStaffBundleItemUI m_eventStaffBundleItemUI;
    public EventBundleItemUI m_eventBundleItemUI;

    [Header("Material Shop")]
    public EventMaterialShopPanel m_evtMaterialShopPanel;

    [Header("Sprites")]
    public tk2dSpriteData m_tokenSprite;

    // Variable
    private EvtInstaDress m_eventMission;

    // Flag
    private bool m_arrangeEventUIItemFlag;

    // ============================================ //
    // OVERRIDE
    // ============================================ //
    public override void Init()
    {
        // Returning right after Destroy skips all the wiring below, so an inactive event never
        // reaches Open with half-initialised references.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020"))
        {
            Destroy(gameObject);
            return;
        }

        // Get Event Mission
        EventMission evtMission;
        // The generic mission is cast to EvtInstaDress, and every later method in this class reads
        // its data through this field.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, out evtMission))
        {
            m_eventMission = evtMission as EvtInstaDress;
        }

        m_upgradeTokenButton.Init();

        m_eventTabBtn.Init();
        m_premiumTabBtn.Init();

        // Each item UI gets a handler from this class, so clicks come back here with the item's id
        // and whether diamonds were chosen.
        for (int i = 0; i < m_dressSetItemUI.Length; i++)
        {
            m_dressSetItemUI[i].Init(OnClickPurchaseDressSet);
        }
        for (int i = 0; i < m_dressItemUI.Length; i++)
        {
            m_dressItemUI[i].Init(OnClickPurchaseDress);
        }
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);

        m_evtMaterialShopPanel.Init(m_eventMission.GetEventMaterialBoughtList(), OnClickMaterialItemUI);

        m_eventStaffBundleItemUI.Init(OnClickPurchaseStaffBundle);
        m_eventBundleItemUI.Init(OnClickPurchaseEventBundle);

        // The return value is not used here.
        m_eventMission.GetFavOwnedCountDress();

        // The popup starts hidden; only Open makes it visible.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);

        // Added on every Open and removed in Close, so the token counter updates live while the
        // popup is shown.
        m_eventMission.m_onTokenUpdate += UpdateTokenInfo;

        // A new countdown starts on each Open; Unity stops coroutines when Close deactivates the
        // GameObject.
        StartCoroutine(TimeUpdate());

        // m_introDress only becomes true in OnClickContinue, so the intro repeats on each Open
        // until Continue is clicked. It is never shown once the grace period has begun.
        if (m_introDress == false && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020"))
        {
            m_mainPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            for (int i = 0; i < m_customSpineList.Length; i++)
            {
                m_customSpineList[i].Init();
            }

            // The background is made fully transparent, then faded to alpha 1 over 2 seconds with
            // a cubic ease-in. Continue clicks are ignored until the fade completes.
            Color _spriteColor = m_introBgSprite.color;
            _spriteColor.a = 0;
            m_introBgSprite.color = _spriteColor;
            DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1, 2).SetEase(Ease.InCubic).OnComplete(() =>
            {
                m_canClickContinue = true;
            });
        }
        else
        {
            m_mainPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);

            // Reopening restores whichever tab was last selected.
            SetTab(m_currTab);
        }
    }

    public override void Focus()
    {
        // Regaining focus, for example after an upgrade popup on top closes, re-reads all mission
        // values.
        UpdateContent();
    }

    public override bool Close()
    {
        // Matches the subscription in Open so repeated opens do not stack handlers.
        m_eventMission.m_onTokenUpdate -= UpdateTokenInfo;

        gameObject.SetActive(false);
        return true;
    }

    // ============================================ //
    // PRIVATE
    // ============================================ //

    // ========================================== //
    // UI UPDATE
    // ========================================== //

    private void SetTab(TAB_TYPE tabType)
    {
        m_currTab = tabType;

        if (m_currTab == TAB_TYPE.Event)
        {
            m_eventPanel.SetActive(true);
            m_premiumPanel.SetActive(false);

            // The selected tab's button is enabled and the other disabled; the Premium branch
            // mirrors this.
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

    private void ArrangeEventUIItem()
    {
        // The scroll length is measured only the first time event content is shown for this popup
        // instance; later refreshes reuse it.
        if (!m_arrangeEventUIItemFlag)
        {
            m_eventScrollableArea.ContentLength = m_eventScrollableArea.MeasureContentLength();
            m_arrangeEventUIItemFlag = true;
        }
    }

    private void UpdateContent()
    {
        // These header lines are shared by both tabs: token level, points earned at the current
        // level, and the upgrade button state.
        m_tokenLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_tokenLevel);
        m_receiveTokenTxt.text = string.Format(Language.Get("event_insta_currency_lvl", "Events"), m_eventMission.GetCamPointAmount(m_eventMission.m_tokenLevel, false));

        if (m_eventMission.IsMaxCamBirdLvl)
        {
            // At max level the upgrade button is disabled and labelled Max instead of Upgrade.
            m_upgradeTokenButton.EnableButton(false, true);
            m_upgradeTokenButton.SetText(Language.Get("ui_text_max", "Game"));
        }
        else
        {
            m_upgradeTokenButton.EnableButton(true);
            m_upgradeTokenButton.SetText(Language.Get("ui_text_upgrade", "Game"));
        }

        if (m_currTab == TAB_TYPE.Event)
        {
            UpdateEventContent();
            // The underline sprite takes the active tab button's enable colour.
            m_tabLineSprite.color = m_eventTabBtn.m_spriteEnableColor;
        }
        else if (m_currTab == TAB_TYPE.Premium)
        {
            UpdateIAPContent();
            m_tabLineSprite.color = m_premiumTabBtn.m_spriteEnableColor;
        }
    }

    private void UpdateTokenInfo()
    {
        // Also bound to m_onTokenUpdate, so the balance can change without a full content refresh.
        m_tokenPointTxt.text = m_eventMission.m_tokenPoints.ToString();
    }

    private void UpdateEventContent()
    {
        UpdateTokenInfo();

        for (int i = 0; i < m_dressSetItemUI.Length; i++)
        {
            m_dressSetItemUI[i].UpdateContent(m_eventMission.m_tokenPoints, m_eventMission.GetDressSetDiamondPrice, m_eventMission.DressSetTokenCost);
        }

        for (int i = 0; i < m_dressSetFavCountTxt.Length; i++)
        {
            // Favourite-count labels pair with item UIs by index; a label with no matching item is
            // skipped.
            if (m_dressSetItemUI.HasIndex(i))
            {
                // Dress sets are looked up by id alone, while single dresses below also pass their
                // dress type.
                m_dressSetFavCountTxt[i].SetText(m_eventMission.GetFavDressCount((int)m_dressSetItemUI[i].m_dressId).m_ownedCount.ToString(), true);
            }
        }

        for (int i = 0; i < m_dressItemUI.Length; i++)
        {
            m_dressItemUI[i].UpdateContent(m_eventMission.m_tokenPoints, m_eventMission.GetDressDiamondPrice, m_eventMission.DressTokenCost);
        }

        for (int i = 0; i < m_dressFavCountTxt.Length; i++)
        {
            if (m_dressItemUI.HasIndex(i))
            {
                m_dressFavCountTxt[i].SetText(m_eventMission.GetFavDressCount((int)m_dressItemUI[i].m_dressId, (int)m_dressItemUI[i].m_dressType).m_ownedCount.ToString(), true);
            }
        }

        // Resets the item container to the top, so each refresh, including after a purchase,
        // scrolls the list back to the start.
        m_eventItemParentGo.transform.SetLocalPositionY(0);

        ArrangeEventUIItem();
    }

    private void UpdateIAPContent()
    {
        UpdateTokenInfo();

        m_miniChestItemUI.UpdateContent(m_eventMission.m_tokenPoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(),
            m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());

        m_eventStaffBundleItemUI.UpdateContent(m_eventMission.m_eventStaffChestPurchased);
        m_eventBundleItemUI.UpdateContent(m_eventMission.m_eventBundlePurchased);

        m_evtMaterialShopPanel.UpdateMaterialItemUI(m_eventMission.MaxEpicMaterialStockCount, m_eventMission.MaxRareMaterialStockCount, m_eventMission.MaxNormalMaterialStockCount);
    }

    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event eventMission = MonoSingleton<GameEventManager>.Instance.GetEvent("INSTA_DRESS_2020");
        // With no event found, the label turns red with the last-chance text and the coroutine
        // ends.
        if (null == eventMission)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");
        // Waits one frame at a time until server time is synced, since the countdown is based on
        // ServerUtcTime.
        while (MonoSingleton<TimeManager>.Instance.IsServerTimeSync == false)
        {
            yield return null;
        }

        System.TimeSpan dt = (eventMission.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime);
        int dayRemain = eventMission.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft", "Game");
        string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), eventMission.RemainingDay);
        string format = @"{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        // Ticks once per second. It shows a day count while RemainingDay is 1 or more, then an
        // HH:MM:SS countdown to m_graceDate. For example, 5h 3m 9s left shows "05:03:09". Once
        // time runs out it switches to red last-chance text and stops.
        while (true)
        {
            if (null == eventMission)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
                break;
            }

            if (eventMission.RemainingDay < 1)
            {
                dt = (eventMission.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime);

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
            else if (eventMission.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), eventMission.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = eventMission.RemainingDay;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    private void DisplayConvertTokenPopup()
    {
        // The conversion popup is offered only when tokens are left over; with zero tokens nothing
        // is shown.
        if (m_eventMission.m_tokenPoints > 0)
        {
            string eventInstaCurrency = Language.Get("event_insta_currency_name", "Events");
            ManagerBase<StageManagerUI>.Instance.DisplayEventConvertTokenPopup(m_eventMission.m_tokenPoints, m_eventMission.ConvertedLightSeed, m_tokenSprite, eventInstaCurrency, m_eventMission.ConvertLightSeed);
        }
    }

    // ============================================ //
    // POPUP EVENT
    // ============================================ //

    public void OnClickUpgradeWand()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayInstaDressCamUpgradePopUp();
    }

    // Intro Anya Panel
    public void OnClickContinue()
    {
        // Ignores clicks until the intro background fade has finished.
        if (m_canClickContinue == false) return;
        if (m_introAnyaPanel == null) return;

        // Prevents the intro from showing on later Opens of this instance.
        m_introDress = true;

        m_introAnyaPanel.SetActive(false);
        m_mainPanel.SetActive(true);
        SetTab(TAB_TYPE.Event);
    }

    private void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        // After a successful purchase the list refreshes once. Then the favourite counts for the
        // set's dress and its accessory are each updated, and each update refreshes the list again
        // when it completes.
        m_eventMission.BuyEventDressSet(dressId, withDiamond, () =>
        {
            UpdateEventContent();

            m_eventMission.AddFavOwnedCountDress(dressId, completeCallback: UpdateEventContent);
            m_eventMission.AddFavOwnedCountDress(dressId, (int)DressData.DRESS_TYPE.ACCESSORY, UpdateEventContent);
        });
    }

    private void OnClickPurchaseDress(bool withDiamond, int dressId, DressData.DRESS_TYPE type)
    {
        m_eventMission.BuyEventDress(dressId, withDiamond, type, () =>
        {
            UpdateEventContent();

            // A single dress updates the favourite count only for its own type.
            m_eventMission.AddFavOwnedCountDress(dressId, (int)type, UpdateEventContent);
        });
    }

    private void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, () =>
        {
            // Uses the full UpdateContent so the header and the current tab both refresh.
            UpdateContent();
        });
    }

    public void OnClickPurchaseStaffBundle(string productId, ShopCartType cartType)
    {
        // The callback runs with receipt data after the store purchase: analytics are sent first,
        // then the staff chest is granted on the mission.
        ShopItem curItem = ManagerBase<ShopManager>.Instance.FindItem(productId);

        ManagerBase<ShopManager>.Instance.RequestItemPurchase(curItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(curItem, receiptValidationData, cartType);
            m_eventMission.PurchaseIAPStaffChest();
        });
    }

    public void OnClickPurchaseEventBundle(string productId, ShopCartType cartType)
    {
        // Same flow as the staff bundle, but the event bundle is granted instead.
        ShopItem curItem = ManagerBase<ShopManager>.Instance.FindItem(productId);

        ManagerBase<ShopManager>.Instance.RequestItemPurchase(curItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(curItem, receiptValidationData, cartType);
            m_eventMission.PurchaseIAPBundle();
        });
    }

    public void OnClickMaterialItemUI(EventMaterialBought eventMaterialBought)
    {
        ManagerBase<StageManagerUI>.Instance.DisplayInstaDressMaterialDetailPopUp(eventMaterialBought.m_matData);
    }

    public void OnClickEventTab()
    {
        // Only the sound differs; SetTab always runs, so clicking the active tab still refreshes
        // its content.
        if (m_currTab == TAB_TYPE.Event)
        {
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

    // Close Button
    public void OnClickClose()
    {
        // After the grace period, closing goes through the last-chance popup, with the token
        // conversion offer passed as its follow-up; before then the popup closes directly.
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020") == false)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, DisplayConvertTokenPopup);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }

    public enum TAB_TYPE
    {
        Event,
        Premium,
    }
}
