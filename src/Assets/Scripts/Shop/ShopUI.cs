/*
 * Runs the shop popup with three tabs. The chest tab shows the chest, vendor and perk panels
 * together, and the gem and premium tabs each show one panel. Init sets up every panel and hides
 * the popup. Open plays a sound, shows the current gem count, subscribes to gem-obtained events
 * and reopens the last selected tab. Close unsubscribes from those events. SelectTab highlights
 * the chosen tab's sprite and font, turns panels on or off and refreshes the panel it shows. The
 * remaining methods manage reminder badges, unlock the store and drive tutorial steps that wait
 * for a specific click.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ShopUI : PopUpBase
{
    /// <summary>
    /// None means no tab is selected yet, and Open treats it the same as Chest.
    /// </summary>
    public enum TAB_TYPE
    {
        None,
        Chest,
        Gem,
        Premium
    }

    public Color m_enableTabSpriteColor;
    public Color m_enableTabFontColor;
    public Color m_disableTabSpriteColor;
    public Color m_disableTabFontColor;

    public TAB_TYPE m_currMenuType;
    /// <summary>
    /// Index 0 is the chest tab, 1 the gem tab and 2 the premium tab; this array and the font array
    /// below use the same indexing.
    /// </summary>
    public tk2dSlicedSprite[] m_bgTabSprite;
    public tk2dTextMesh[] m_fontTabSprite;

    public ChestShopUI m_chestShopUI;
    public GemShopUI m_gemShopUI;
    public PremiumShopUI m_premiumShopUI;
    public PerkShopUI m_perkShopUI;
    public VendorShopUI m_vendorShopUI;

    public IconText m_gemCurrTxt;
    /// <summary>
    /// Set while the gem punch animation runs, so that new gem events do not stack punches.
    /// </summary>
    private bool m_isAnimatingGemTxt;
    public tk2dTextMesh m_chestShopTxt;

    [Header("Reminder")]
    public ReminderUIScript m_chestReminder;
    public ReminderUIScript m_gemReminder;
    /// <summary>
    /// Set only by ForceActivateDailyGemReminder; OnClickClose clears the forced badges and resets
    /// this flag.
    /// </summary>
    bool m_forceReminder = false;

    #region Tutorial
    [Header("Tutorial")]
    public tk2dUIItem m_closeButton;
    #endregion

    #region BasePopUp
    /// <summary>
    /// Each panel is initialised before the popup itself is deactivated; the reminder badges start
    /// hidden until ToggleReminder or a forced activation turns them on.
    /// </summary>
    public override void Init()
    {
        m_chestShopUI.Init();
        m_gemShopUI.Init();
        m_premiumShopUI.Init();
        m_vendorShopUI.Init();
        m_perkShopUI.Init();

        m_chestShopUI.gameObject.SetActive(false);
        m_vendorShopUI.gameObject.SetActive(false);
        m_gemShopUI.gameObject.SetActive(false);
        m_perkShopUI.gameObject.SetActive(false);

        m_chestReminder.gameObject.SetActive(false);
        m_gemReminder.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        UpdateGemContent();
        // This subscription is paired with the unsubscribe in Close, so each Open needs a matching
        // Close or the handler would be added twice.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateObtainGem;

        // Always switch to same panel when open again
        TAB_TYPE cacheType = m_currMenuType;
        // SelectTab returns early when the requested tab is already current, so resetting to None
        // forces the panels to refresh on every open.
        m_currMenuType = TAB_TYPE.None;
        switch (cacheType)
        {
            case TAB_TYPE.None:
            case TAB_TYPE.Chest:
                OnClickChestTab();
                break;
            case TAB_TYPE.Gem:
                OnClickGemTab();
                break;
            case TAB_TYPE.Premium:
                OnClickPremiumTab();
                break;
        }
    }

    public override void Focus()
    {
        // Nothing to do for this page
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateObtainGem;

        gameObject.SetActive(false);

        return true;
    }
    #endregion

    #region Callback
    public void OnClickClose()
    {
        // The popup closes first and then the shop button's reminder is rechecked.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        ManagerBase<StageManagerUI>.Instance.m_shopBtnUI.CheckReminder();

        // Forced badges do not depend on the gem claim state, so they are cleared here explicitly.
        if (m_forceReminder)
        {
            m_gemShopUI.m_gemDailyShopItemUI.m_reminder.DeactivateReminder();
            m_gemReminder.DeactivateReminder();
            m_forceReminder = false;
        }
    }

    public void OnClickChestTab()
    {
        m_vendorShopUI.ResetScale();
        SelectTab(TAB_TYPE.Chest);
    }

    public void OnClickGemTab()
    {
        SelectTab(TAB_TYPE.Gem);
    }

    public void OnClickPremiumTab()
    {
        SelectTab(TAB_TYPE.Premium);
    }
    #endregion

    /// <summary>
    /// Every caller uses the default, so a tab click always plays a sound.
    /// </summary>
    void SelectTab(TAB_TYPE type, bool playSound = true)
    {
        if (playSound)
        {
            // The sound is chosen before the early return, so tapping the current tab still plays
            // the "same tab" sound.
            if (m_currMenuType == type)
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
            else
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        }

        if (m_currMenuType == type)
            return;

        m_currMenuType = type;

        // The active tab is 50 tall and the inactive tabs are 45; only the chest branch refreshes
        // three panels, while the other branches refresh one.
        if (m_currMenuType == TAB_TYPE.Chest)
        {
            m_bgTabSprite[0].dimensions = new Vector2(m_bgTabSprite[0].dimensions.x, 50f);
            m_bgTabSprite[0].color = m_enableTabSpriteColor;
            m_fontTabSprite[0].color = m_enableTabFontColor;

            m_chestShopUI.gameObject.SetActive(true);
            m_chestShopUI.UpdateShopItems();

            m_vendorShopUI.gameObject.SetActive(true);
            m_vendorShopUI.UpdateShopItems();

            m_perkShopUI.gameObject.SetActive(true);
            m_perkShopUI.UpdatePerkItems();

            m_bgTabSprite[1].dimensions = new Vector2(m_bgTabSprite[1].dimensions.x, 45f);
            m_bgTabSprite[1].color = m_disableTabSpriteColor;
            m_fontTabSprite[1].color = m_disableTabFontColor;

            m_gemShopUI.gameObject.SetActive(false);

            m_bgTabSprite[2].dimensions = new Vector2(m_bgTabSprite[2].dimensions.x, 45f);
            m_bgTabSprite[2].color = m_disableTabSpriteColor;
            m_fontTabSprite[2].color = m_disableTabFontColor;

            m_premiumShopUI.gameObject.SetActive(false);
        }
        else if (m_currMenuType == TAB_TYPE.Gem)
        {
            m_bgTabSprite[0].dimensions = new Vector2(m_bgTabSprite[0].dimensions.x, 45f);
            m_bgTabSprite[0].color = m_disableTabSpriteColor;
            m_fontTabSprite[0].color = m_disableTabFontColor;

            m_chestShopUI.gameObject.SetActive(false);

            m_vendorShopUI.gameObject.SetActive(false);
            m_perkShopUI.gameObject.SetActive(false);

            m_bgTabSprite[1].dimensions = new Vector2(m_bgTabSprite[1].dimensions.x, 50f);
            m_bgTabSprite[1].color = m_enableTabSpriteColor;
            m_fontTabSprite[1].color = m_enableTabFontColor;

            m_gemShopUI.gameObject.SetActive(true);
            m_gemShopUI.RefreshPanel();

            m_bgTabSprite[2].dimensions = new Vector2(m_bgTabSprite[2].dimensions.x, 45f);
            m_bgTabSprite[2].color = m_disableTabSpriteColor;
            m_fontTabSprite[2].color = m_disableTabFontColor;

            m_premiumShopUI.gameObject.SetActive(false);
        }
        else if (m_currMenuType == TAB_TYPE.Premium)
        {
            m_bgTabSprite[0].dimensions = new Vector2(m_bgTabSprite[0].dimensions.x, 45f);
            m_bgTabSprite[0].color = m_disableTabSpriteColor;
            m_fontTabSprite[0].color = m_disableTabFontColor;

            m_chestShopUI.gameObject.SetActive(false);

            m_vendorShopUI.gameObject.SetActive(false);
            m_perkShopUI.gameObject.SetActive(false);

            m_bgTabSprite[1].dimensions = new Vector2(m_bgTabSprite[1].dimensions.x, 45f);
            m_bgTabSprite[1].color = m_disableTabSpriteColor;
            m_fontTabSprite[1].color = m_disableTabFontColor;

            m_gemShopUI.gameObject.SetActive(false);

            m_bgTabSprite[2].dimensions = new Vector2(m_bgTabSprite[2].dimensions.x, 50f);
            m_bgTabSprite[2].color = m_enableTabSpriteColor;
            m_fontTabSprite[2].color = m_enableTabFontColor;

            m_premiumShopUI.gameObject.SetActive(true);
            m_premiumShopUI.UpdateShopItems();
        }
    }

    #region Gem
    void UpdateObtainGem()
    {
        UpdateGemContent(true);
    }

    void UpdateGemContent(bool animate = false)
    {
        // A punch starts only when none is running (punch 1.2, duration 0.3s, vibrato 0,
        // elasticity 1); the text is updated in either case.
        if (animate && !m_isAnimatingGemTxt)
        {
            m_gemCurrTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1), 0.3f, 0, 1).OnComplete(() =>
            {
                m_isAnimatingGemTxt = false;
            });
            m_isAnimatingGemTxt = true;
        }

        // The display gem value is shown here, not the gem balance used for purchase checks.
        m_gemCurrTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }
    #endregion

    /// <summary>
    /// This turns on the gem badges and the shop button badge without checking the daily gem claim
    /// state, and records that it did so.
    /// </summary>
    public void ForceActivateDailyGemReminder()
    {
        m_gemShopUI.m_gemDailyShopItemUI.m_reminder.ActivateReminder();
        m_gemReminder.ActivateReminder();
        ManagerBase<StageManagerUI>.Instance.m_shopBtnUI.m_reminder.ActivateReminder();

        m_forceReminder = true;
    }

    /// <summary>
    /// Only Chest and Gem have badges, each driven by its manager's claim-ready check; any other
    /// type only rechecks the shop button.
    /// </summary>
    public void ToggleReminder(TAB_TYPE type)
    {
        if (type == TAB_TYPE.Chest)
        {
            if (ManagerBase<ChestManager>.Instance.IsReadyToClaim())
            {
                m_chestShopUI.m_chestDailyShopItem.m_reminder.ActivateReminder();
                m_chestReminder.ActivateReminder();
            }
            else
            {
                m_chestShopUI.m_chestDailyShopItem.m_reminder.DeactivateReminder();
                m_chestReminder.DeactivateReminder();
            }
        }
        else if (type == TAB_TYPE.Gem)
        {
            if (ManagerBase<DailyGemManager>.Instance.IsReadyToClaim())
            {
                m_gemShopUI.m_gemDailyShopItemUI.m_reminder.ActivateReminder();
                m_gemReminder.ActivateReminder();
            }
            else
            {
                m_gemShopUI.m_gemDailyShopItemUI.m_reminder.DeactivateReminder();
                m_gemReminder.DeactivateReminder();
            }
        }

        ManagerBase<StageManagerUI>.Instance.m_shopBtnUI.CheckReminder();
    }

    /// <summary>
    /// This switches to the chest tab, removes the dim locks from the chest and vendor panels, and
    /// refreshes the chest badge.
    /// </summary>
    public void UnlockStore()
    {
        OnClickChestTab();

        m_chestShopUI.m_dimLock.gameObject.SetActive(false);
        m_vendorShopUI.m_dimLock.gameObject.SetActive(false);
        ToggleReminder(TAB_TYPE.Chest);
    }

    #region Tutorial
    /// <summary>
    /// The close button is moved to the highlight position and pointed at; the coroutine waits for
    /// the click, then restores the position and hides the pointer.
    /// </summary>
    public IEnumerator ClickCloseButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        Vector3 oldPos = m_closeButton.transform.position;
        m_closeButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(m_closeButton.transform.position);

        yield return new WaitForClick(m_closeButton);

        m_closeButton.transform.position = oldPos;
        pointer.Deactivate();
    }

    public IEnumerator ClickStardustRainButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        // The first perk item is highlighted the same way, so the perk list needs at least one
        // entry.
        PerkShopItemUI itemUI = m_perkShopUI.m_perkShopItemUIList[0];
        Vector3 oldPos = itemUI.transform.position;
        itemUI.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(itemUI.transform.position);

        yield return new WaitForClick(itemUI.m_buyButton.m_tk2dUIItem);

        itemUI.transform.position = oldPos;
        pointer.Deactivate();
    }
    #endregion
}
