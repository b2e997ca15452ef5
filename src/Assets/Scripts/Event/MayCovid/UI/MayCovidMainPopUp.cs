/*
 * Runs the shop popup for the event whose key is passed to GameEventManager. Init runs once: it
 * fetches the event mission, connects each item UI to a purchase handler here, and builds the
 * material price list. It then hides the popup. Open starts the countdown coroutine. Until
 * Continue has been clicked before the grace period, Open shows the intro panel; otherwise it
 * shows the main panel on the remembered tab. Every purchase path ends in UpdateContent, which
 * re-reads the mission's tokens and flags into the visible tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MayCovidMainPopUp : PopUpBase
{
    /// <summary>
    /// Event is 0, so m_currTab starts on the Event tab before any tab is set.
    /// </summary>
    public enum TAB_TYPE
    {
        Event = 0,
        Premium
    }

    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_mainPanel;
    public GameObject m_eventPanel;
    public GameObject m_premiumPanel;

    [Header("Tab Button")]
    public TabButton m_eventTabBtn;
    public TabButton m_premiumTabBtn;
    public tk2dBaseSprite m_tabLineSprite;

    [Header("Intro Anya Panel")]
    public AvatarCustomController[] m_customSpineList;
    public SpriteRenderer m_introBgSprite;

    [Header("Top Panel")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_tokenPointTxt;

    [Header("Event Panel")]
    public EventDressSetItemUI m_dressSetItemUI;
    public EvtMiniChestItemUI m_miniChestItemUI;
    public EventMaterialShopPanel m_evtMaterialShopPanel;

    [Header("Premium Panel")]
    public EventIAPDressItemUI m_iapDressSetItemUI;
    public EventStaffBundleItemUI m_eventStaffBundleItemUI;
    public EventBundleItemUI m_eventBundleItemUI;

    [Header("Sprites")]
    public tk2dSpriteData m_tokenSprite;

    /// <summary>
    /// The tab survives Close, because closing only deactivates the GameObject, so the next Open
    /// returns to it.
    /// </summary>
    private TAB_TYPE m_currTab;
    /// <summary>
    /// Becomes true only when the intro background fade completes, which blocks Continue during the
    /// two-second fade-in.
    /// </summary>
    private bool m_canClickContinue;
    /// <summary>
    /// Stays false until Continue is clicked, so every Open before that replays the intro.
    /// </summary>
    private bool m_introDress;
    /// <summary>
    /// Stays null if the mission lookup fails or returns another type, and almost every method
    /// below dereferences it.
    /// </summary>
    private EvtMayCovidCollectHearts m_eventMission;
    /// <summary>
    /// Built once in Init and handed to the material shop panel. UpdateEventContent rewrites the
    /// m_bought of these same entries in place.
    /// </summary>
    private List<EventMaterialBought> m_materialList = new List<EventMaterialBought>();

    public override void Init()
    {
        // Destroying the popup and returning early skips all wiring when the event is not active.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MAY_COVID_19"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission mission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtMayCovidCollectHearts, out mission))
        {
            m_eventMission = mission as EvtMayCovidCollectHearts;
        }

        m_eventTabBtn.Init();
        m_premiumTabBtn.Init();

        // Each item UI gets a handler from this class, so its purchase buttons call back here.
        m_dressSetItemUI.Init(OnClickPurchaseDressSet);
        m_miniChestItemUI.Init(OnClickPurchaseMiniChest);
        m_iapDressSetItemUI.Init(OnClickPurchaseIap);
        m_eventStaffBundleItemUI.Init(OnClickPurchaseStaffBundle);
        m_eventBundleItemUI.Init(OnClickPurchaseEventBundle);

        // The order of this array sets the list order: every Epic material, then every Rare, then
        // every Normal, each group in the order that settings return.
        MaterialData.RARITY[] rarities = { MaterialData.RARITY.Epic, MaterialData.RARITY.Rare, MaterialData.RARITY.Normal };
        for (int i = 0; i < rarities.Length; i++)
        {
            List<MaterialData> materials = MaterialDataSettings.Instance.GetMaterialByRarity(rarities[i]);
            for (int j = 0; j < materials.Count; j++)
            {
                EventMaterialBought material = new EventMaterialBought();
                material.m_matData = materials[j];
                // Token prices are read once here and are not refreshed later.
                material.m_price = m_eventMission.GetMaterialTokenPrice(materials[j].m_id);
                m_materialList.Add(material);
            }
        }
        m_evtMaterialShopPanel.Init(m_materialList, OnClickMaterialItemUI);

        // Init leaves the popup hidden; only Open shows it.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        // Close deactivates the GameObject, which stops this coroutine, so each Open starts a
        // single fresh countdown.
        StartCoroutine(TimeUpdate());

        if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("MAY_COVID_19"))
        {
            m_mainPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            for (int i = 0; i < m_customSpineList.Length; i++)
            {
                m_customSpineList[i].Init();
            }

            // The alpha is reset to 0 first, so every intro fades in from transparent to opaque
            // over 2 seconds with OutSine easing.
            Color bgColor = m_introBgSprite.color;
            bgColor.a = 0f;
            m_introBgSprite.color = bgColor;
            DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1f, 2f).SetEase(Ease.OutSine).OnComplete(() => { m_canClickContinue = true; });
        }
        else
        {
            m_mainPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
            // Restores the last tab, which also refreshes its content.
            SetTab(m_currTab);
        }
    }

    /// <summary>
    /// Re-reads mission state without changing tabs or panels.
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
    /// This is the only place m_currTab changes. It toggles both panels and both tab buttons to
    /// match, then refreshes.
    /// </summary>
    private void SetTab(TAB_TYPE tabType)
    {
        m_currTab = tabType;

        m_eventPanel.SetActive(m_currTab == TAB_TYPE.Event);
        m_premiumPanel.SetActive(m_currTab == TAB_TYPE.Premium);
        m_eventTabBtn.EnableButton(m_currTab == TAB_TYPE.Event);
        m_premiumTabBtn.EnableButton(m_currTab == TAB_TYPE.Premium);

        UpdateContent();
    }

    /// <summary>
    /// The token count always refreshes. Only the visible tab's content refreshes, and the tab
    /// underline takes that tab button's enabled colour.
    /// </summary>
    private void UpdateContent()
    {
        m_tokenPointTxt.text = m_eventMission.m_tokenPoints.ToString();

        if (m_currTab == TAB_TYPE.Event)
        {
            UpdateEventContent();
            m_tabLineSprite.color = m_eventTabBtn.m_spriteEnableColor;
        }
        else
        {
            UpdateIAPContent();
            m_tabLineSprite.color = m_premiumTabBtn.m_spriteEnableColor;
        }
    }

    private void UpdateEventContent()
    {
        m_miniChestItemUI.UpdateContent((int)m_eventMission.m_tokenPoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(), (int)m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());
        m_dressSetItemUI.UpdateContent((int)m_eventMission.m_tokenPoints, m_eventMission.GetDressSetDiamondPrice, m_eventMission.DressSetTokenCost);

        // TryGetValue leaves bought at 0 when the dictionary has no entry, so a material never
        // purchased shows 0 bought.
        for (int i = 0; i < m_materialList.Count; i++)
        {
            int bought;
            m_eventMission.m_materialPurchaseDataDict.TryGetValue(m_materialList[i].m_matData.m_id, out bought);
            m_materialList[i].m_bought = bought;
        }
        // The stock caps for each rarity go to the panel after every entry's bought count is
        // current.
        m_evtMaterialShopPanel.UpdateMaterialItemUI(m_eventMission.MaxEpicMaterialStockCount, m_eventMission.MaxRareMaterialStockCount, m_eventMission.MaxNormalMaterialStockCount);
    }

    private void UpdateIAPContent()
    {
        m_iapDressSetItemUI.UpdateContent();
        m_eventStaffBundleItemUI.UpdateContent((bool)m_eventMission.m_eventStaffChestPurchased);
        m_eventBundleItemUI.UpdateContent((bool)m_eventMission.m_eventBundlePurchased);
    }

    /// <summary>
    /// A missing event shows the red last-chance text and stops. Otherwise the label reads syncing
    /// while the coroutine waits frame by frame for server time, then shows the days left. Each
    /// second after that it checks again. Under one day left, it counts down to the grace date as
    /// hours:minutes:seconds, for example 5h 3m 9s shows as "label: 05:03:09". Once that reaches
    /// zero, it switches to red last-chance text and ends. Otherwise the days text is rewritten
    /// only when the day count changes.
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("MAY_COVID_19");
        if (missionEvt == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        int dayRemain = missionEvt.RemainingDay;
        string labelStr = Language.Get("ui_text_timeleft", "Game");
        // Produces "label: value" for both the day count and the countdown.
        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, string.Format(Language.Get("ui_textformat_days", "Game"), dayRemain));

        while (true)
        {
            if (missionEvt.RemainingDay < 1)
            {
                TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds <= 0)
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
                    break;
                }
                m_timeLeftTxt.text = string.Format(format, labelStr, string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00")));
            }
            else if (missionEvt.RemainingDay != dayRemain)
            {
                dayRemain = missionEvt.RemainingDay;
                m_timeLeftTxt.text = string.Format(format, labelStr, string.Format(Language.Get("ui_textformat_days", "Game"), dayRemain));
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// No popup opens unless at least one token is left to convert.
    /// </summary>
    private void DisplayConvertTokenPopup()
    {
        if (m_eventMission.m_tokenPoints >= 1)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventConvertTokenPopup(m_eventMission.m_tokenPoints, m_eventMission.ConvertedLightSeed, m_tokenSprite, Language.Get("event_covid_currency_name", "Events"), m_eventMission.ConvertLightSeed, StageManagerUI.POP_STYLE.Stack);
        }
    }

    /// <summary>
    /// Ignores clicks until the fade has finished, and when the intro panel reference is null.
    /// </summary>
    public void OnClickContinue()
    {
        if (!m_canClickContinue || m_introAnyaPanel == null)
        {
            return;
        }

        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_mainPanel.SetActive(true);
        // After the intro the Event tab is always shown, whatever tab was stored.
        SetTab(TAB_TYPE.Event);
    }

    /// <summary>
    /// The mission performs the purchase, and UpdateContent is its completion callback.
    /// </summary>
    private void OnClickPurchaseDressSet(bool withDiamond, int dressId)
    {
        m_eventMission.BuyEventDressSet(dressId, withDiamond, UpdateContent);
    }

    private void OnClickPurchaseMiniChest(bool withDiamond)
    {
        m_eventMission.BuyMiniChest(withDiamond, UpdateContent);
    }

    /// <summary>
    /// Only opens a stacked detail popup with the material's data and Init-time price; nothing is
    /// bought here.
    /// </summary>
    private void OnClickMaterialItemUI(EventMaterialBought material)
    {
        ManagerBase<StageManagerUI>.Instance.DisplayMayCovidMaterialShopDetailPopUp(material.m_matData, material.m_price, StageManagerUI.POP_STYLE.Stack);
    }

    /// <summary>
    /// Looks up the product, requests the store purchase under the cloud-save user id, and on
    /// success sends analytics and refreshes. The two handlers below follow the same flow but also
    /// mark the mission flag before refreshing, so the button reads as purchased.
    /// </summary>
    public void OnClickPurchaseIap(string productId, ShopCartType cartType)
    {
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
            UpdateContent();
        });
    }

    public void OnClickPurchaseStaffBundle(string productId, ShopCartType cartType)
    {
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
            m_eventMission.PurchaseIAPStaffChest();
            UpdateContent();
        });
    }

    public void OnClickPurchaseEventBundle(string productId, ShopCartType cartType)
    {
        ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
            m_eventMission.PurchaseIAPBundle();
            UpdateContent();
        });
    }

    public void OnClickEventTab()
    {
        // The sound differs when the tab is already selected, but SetTab still runs and refreshes
        // content.
        ManagerBase<AudioManager>.Instance.PlaySFX(m_currTab == TAB_TYPE.Event ? AudioDefination.TAB_SAME : AudioDefination.TAB_CHANGE);
        SetTab(TAB_TYPE.Event);
    }

    public void OnClickPremiumTab()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(m_currTab == TAB_TYPE.Premium ? AudioDefination.TAB_SAME : AudioDefination.TAB_CHANGE);
        SetTab(TAB_TYPE.Premium);
    }

    /// <summary>
    /// Once the event is past its grace-period start, closing shows the stacked last-chance popup
    /// with DisplayConvertTokenPopup as its callback instead of closing directly.
    /// </summary>
    public void OnClickClose()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("MAY_COVID_19"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, DisplayConvertTokenPopup, StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }
}
