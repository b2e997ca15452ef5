/*
 * Shows a chest popup for either a gem-priced chest or the daily free chest, and drives its
 * buttons. SetData must run before Open, because Open, Focus, Close and the button handlers all
 * read the stored item. For the daily chest, Open registers per-second and completion callbacks on
 * the chest manager's cooldown and Close removes them, so the labels follow the timer only while
 * the popup is open. SetButtonState picks which of the buy, claim, ad and time buttons show. A
 * confirmed purchase or claim plays a sound, reports analytics and runs AnimateChestOpen, which
 * hands the item to the shop manager.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ChestPopUp : PopUpBase
{
    public tk2dSprite m_itemIconSprite;
    public tk2dSprite m_glowSprite;
    public tk2dTextMesh m_chestNameTxt;
    public tk2dTextMesh m_orbRewardTxt;
    public tk2dTextMesh m_staffRewardTxt;

    public ShopButton m_buyButton;
    public CommonButton m_claimButton;
    public CommonButton m_timeButton;
    public CommonButton m_adsButton;
    public ParticleSystem m_openChestParticle;

    /// <summary>
    /// Chest shown by this popup, set by SetData; it must not be null when Open, Focus, Close or
    /// any click handler runs.
    /// </summary>
    private ChestShopItem m_item;
    /// <summary>
    /// While true, OnConfirmPurchase and OnClickClose return without doing anything.
    /// </summary>
    private bool m_isAnimating;

    /// <summary>
    /// Each button is prepared once here and the popup stays hidden until Open; the time button is
    /// disabled here and nothing in this class enables it again.
    /// </summary>
    public override void Init()
    {
        m_buyButton.Init();
        m_claimButton.Init();
        m_timeButton.Init();
        m_adsButton.Init();

        gameObject.SetActive(false);
        m_timeButton.EnableButton(false);
    }
    public override void Open()
    {
        gameObject.SetActive(true);
        m_glowSprite.gameObject.SetActive(false);
        m_itemIconSprite.SetSprite(m_item.spriteName);
        m_chestNameTxt.text = m_item.Name;
        m_orbRewardTxt.text = "x" + m_item.m_orbQuantity.ToString();
        // The daily chest shows a fixed 50 percent staff drop chance instead of a quantity; other
        // chests show a count, e.g. "x3" for a staff quantity of 3.
        if (m_item.itemType == ShopItem.ItemType.DailyChest)
            m_staffRewardTxt.text = 50 + "% drop chance";
        else
            m_staffRewardTxt.text = "x" + m_item.m_staffQuantity.ToString();

        // With these callbacks registered, UpdateButtonPerSec refreshes the countdown label every
        // second and UpdateButtonCooldownComplete rebuilds the buttons when the timer ends; Close
        // removes the same two delegates.
        if (m_item.itemType == ShopItem.ItemType.DailyChest)
        {
            ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.SetUpdateSecondCallback(UpdateButtonPerSec);
            ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.SetUpdateCompleteCallback(UpdateButtonCooldownComplete);

            UpdateTimeButtonContent();
        }
        else if (m_item.itemType == ShopItem.ItemType.Chest)
        {
            // Only gem chests get a price label, since the daily chest hides the buy button.
            m_buyButton.SetText(m_item.price.ToString(), true);
        }

        // Button visibility is set after the labels are filled; the coroutine started next then
        // blocks the buy button for half a second.
        SetButtonState(m_item.itemType);

        //启用 禁用
        StartCoroutine(ButtonDelay());
    }
    /// <summary>
    /// On regaining focus only the daily chest's countdown label is refreshed; gem chests need no
    /// update.
    /// </summary>
    public override void Focus() 
    {
        if (m_item.itemType == ShopItem.ItemType.DailyChest)
        {
            UpdateTimeButtonContent();
        }
        else
        {
            
        }
    }
    /// <summary>
    /// Always returns true, so closing is never refused; for the daily chest it unregisters the
    /// cooldown callbacks so the hidden popup gets no more timer updates.
    /// </summary>
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE); // Audio

        if (m_item.itemType == ShopItem.ItemType.DailyChest)
        {
            ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.RemoveUpdateSecondCallback(UpdateButtonPerSec);
            ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.RemoveUpdateCompleteCallback(UpdateButtonCooldownComplete);
        }

        gameObject.SetActive(false);

        return true;
    }

    /// <summary>
    /// Disables the buy button and re-enables it after 0.5 seconds, so a tap during that window has
    /// no effect.
    /// </summary>
    private IEnumerator ButtonDelay()
    {
        m_buyButton.EnableButton(false, true);
        yield return new WaitForSeconds(0.5f);
        m_buyButton.EnableButton(true, true);
    }

    //购买按钮. 可买吗?
    private void UpdateBuyButton()
    {
        // Buying is allowed only when the displayed gem count reaches the price; with 100 gems and
        // a price of 120 the button is disabled.
        if (ManagerBase<PlayerManager>.Instance.m_displayGem < m_item.Price)
            m_buyButton.EnableButton(false);
        else
            m_buyButton.EnableButton(true);
    }

    //设置按钮状态.
    private void SetButtonState(ShopItem.ItemType type)
    {
        // The daily chest ends in one of three states: ready (enabled claim button labelled open),
        // ad available (ad button plus countdown on the time button), or waiting (disabled claim
        // button whose label becomes the countdown).
        if (type == ShopItem.ItemType.DailyChest)
        {
            m_buyButton.gameObject.SetActive(false);

            if (ManagerBase<ChestManager>.Instance.IsReadyToClaim())
            {
                m_claimButton.gameObject.SetActive(true);
                m_claimButton.EnableButton(true);
                m_claimButton.SetText(Language.Get("ui_text_open", "Game")); // 打开状态.

                m_adsButton.gameObject.SetActive(false);
                m_timeButton.gameObject.SetActive(false);
            }
            else if (ManagerBase<ChestManager>.Instance.IsWatchAdAvailable)
            {
                m_claimButton.gameObject.SetActive(false);
                m_adsButton.gameObject.SetActive(true);
                // When GetDuration returns 3600 or less the ad label offers opening now; above
                // that it shows a 60-minute reduction and the countdown is filled straight away.
                if (ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.GetDuration() <= 3600)
                    m_adsButton.SetText(Language.Get("ui_text_opennow", "Game"));
                else
                {
                    m_adsButton.SetText(string.Format(Language.Get("ui_textformat_timereducemins", "Game"), 60));
                    UpdateButtonPerSec();
                }
                m_timeButton.gameObject.SetActive(true);
            }
            else
            {
                m_claimButton.gameObject.SetActive(true);
                m_claimButton.EnableButton(false);

                m_adsButton.gameObject.SetActive(false);
                m_timeButton.gameObject.SetActive(false);

                // In the waiting state the ad check is false, so UpdateButtonPerSec writes the
                // countdown into the claim button's label.
                UpdateButtonPerSec();
            }
        }
        else if (type == ShopItem.ItemType.Chest)
        {
            // Gem chests show only the buy button.
            m_buyButton.gameObject.SetActive(true);
            m_claimButton.gameObject.SetActive(false);
            m_adsButton.gameObject.SetActive(false);
            m_timeButton.gameObject.SetActive(false);
        }
    }

    //总Start.
    public void SetData(ChestShopItem item)
    {
        m_item = item;
    }

    //初始状态使用.
    private void UpdateTimeButtonContent()
    {
        // Nothing is written once the chest is claimable, because the time button is hidden in
        // that state.
        if (!ManagerBase<ChestManager>.Instance.IsReadyToClaim())
        {
            m_timeButton.SetText(ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType());
        }
    }

    //冷却完成时使用.
    public void UpdateButtonCooldownComplete()
    {
        // Called by the cooldown when it completes and after a successful ad; rebuilding the state
        // moves the popup to claimable or keeps it waiting.
        SetButtonState(m_item.itemType);
    }

    //每秒Call.
    public void UpdateButtonPerSec()
    {
        // The countdown goes to whichever button SetButtonState made visible: the time button when
        // an ad is available, otherwise the disabled claim button.
        if (m_item.itemType == ShopItem.ItemType.DailyChest)
        {
            if (ManagerBase<ChestManager>.Instance.IsWatchAdAvailable)
                m_timeButton.SetText(ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType());
            else
                m_claimButton.SetText(ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType());
                
        }
    }

    // "时间缩减" 按钮
    public void OnClickTimeButton()
    {
        // The time button only plays the cannot-buy sound; it grants nothing.
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
    }

    //广告按钮
    public void OnClickAdButton()
    {
        // Returns at once when no ad is ready; the reward is applied only inside the callback and
        // only when the ad reports success.
        if (!ManagerBase<ChestManager>.Instance.IsAdReady())
            return;

        //Watch Ad
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.CHEST_TIMER, (success) =>
        {
            //Give Reward 
            if (success)
            {
                // Shortens the cooldown, refreshes the time label, then reapplies the button state
                // so the visible buttons match the shortened timer.
                ManagerBase<ChestManager>.Instance.DecreaseDailyChestDuration();
                m_timeButton.SetText(ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType());
                UpdateButtonCooldownComplete();
            }
        });
    }

    //购买按钮
    public void OnConfirmPurchase()
    {
        if (m_isAnimating)
            return;

        
        // A daily chest opens only when claimable; otherwise only a cannot-buy sound plays.
        if(m_item.itemType == ShopItem.ItemType.DailyChest) //每日宝箱
        {
            if (ManagerBase<ChestManager>.Instance.IsReadyToClaim())
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK); // Audio

                UpdateTimeButtonContent();
                // The claim button is disabled before the open starts so a second tap cannot
                // request the chest again.
                m_claimButton.EnableButton(false);

                ManagerBase<AnalyticsManager>.Instance.ReportDailyChestOpened();
                StartCoroutine(AnimateChestOpen());
            }
            else
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY); // Audio
            }
        }
        else if(m_item.itemType == ShopItem.ItemType.Chest)
        {
            // Gem chests go through the currency check; a shortfall opens the not-enough-gems
            // popup instead.
            if (CheckSufficientCurrency())
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK); // Audio

                ManagerBase<AnalyticsManager>.Instance.ReportChestPurchased(m_item);
                StartCoroutine(AnimateChestOpen());
            }
            else
            {
                SpawnNotEnoughPopUps();
            }
        }


    }

    private void SpawnNotEnoughPopUps()
    {
        // Shortfall is price minus the m_gem count, e.g. price 120 with 100 gems asks for 20.
        int AmountToPurchase = (int)m_item.Price - (int)ManagerBase<PlayerManager>.Instance.m_gem;
        ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(AmountToPurchase);
    }

    //带宝石支付. 检查资源状态. 
    private bool CheckSufficientCurrency()
    {
        // Only gem currency can pass; any other currency type returns false and leads to the
        // not-enough popup.
        if (m_item.currency == ShopItem.CurrencyType.Gem)
        {
            int gemAmount = ManagerBase<PlayerManager>.Instance.m_displayGem;
            if (gemAmount >= m_item.Price)
                return true;
        }

        return false;
    }

    //关闭 按钮
    public void OnClickClose()
    {
        if (m_isAnimating)
            return;

        // Closing goes through the UI manager rather than calling Close directly.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    //打开宝箱.
    private IEnumerator AnimateChestOpen()
    {
        // Waits one frame before requesting the item.
        yield return null;

        ManagerBase<BirdManager>.Instance.m_allowToSpawnRateMePhoenix = true;
        // Both chest kinds are requested from the shop manager here; this routine does not close
        // or hide the popup afterwards.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_item, string.Empty, null);
        ManagerBase<StageManagerUI>.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Chest);

        // Items priced 0 or less send no resource-sink analytics; a price of 120 is reported as
        // 120 diamonds spent.
        if (m_item.Price > 0)
        {
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink,
                ResourceCurrency.Diamond, (float)m_item.Price,
                m_item.analyticsItemType, m_item.analyticsItemId);
        }
    }

    //Click to request a reward.
    public IEnumerator HintAtClaimButton()
    {
        // Tutorial step: the claim button is moved to a highlight position and pointed at, the
        // routine waits for a click on it, then restores the button and hides the pointer.
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        ButtonBase button = m_claimButton;

        // The original position is kept so the button returns to its layout place after the click.
        Vector3 oldPos = m_claimButton.transform.position;
        m_claimButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);

        pointer.Point(button.transform.position);

        yield return new WaitForClick(button.m_tk2dUIItem);

        m_claimButton.transform.position = oldPos;
        pointer.Deactivate();
    }
}
