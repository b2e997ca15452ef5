/*
 * Shows one daily-chest shop entry whose cooldown text and ad line follow ChestManager's daily
 * cooldown. Init fills in the name and icon, registers per-second and completion callbacks on that
 * cooldown, and subscribes to shop purchases and ad results. Each of those paths ends in
 * UpdateButtonState or in a text refresh. UpdateStatusTxt shows or hides the ad line and moves the
 * cooldown text to fit. A click opens the chest pop-up in stack style.
 */
using UnityEngine;
using System.Collections;

public class ChestDailyShopItemUI : MonoBehaviour
{
    public tk2dSprite m_chestIconSprite;
    public tk2dTextMesh m_chestNameTxt;

    public tk2dTextMesh m_cooldownTxt;
    public ButtonBase m_claimButton;
    public IconText m_watchAdTxt;
    public ReminderUIScript m_reminder;

    private ChestDailyShopItem m_chestItem;

    public void Init(ChestDailyShopItem item)
    {
        m_claimButton.Init();
        m_chestItem = item;
        m_chestNameTxt.text = m_chestItem.Name;
        m_chestIconSprite.SetSprite(m_chestItem.spriteName);
        
        m_cooldownTxt.text = ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType();
        // The localized format string receives 60 as its only argument.
        m_watchAdTxt.SetText(string.Format(Language.Get("ui_textformat_timereducemins","Game"), 60), true, false);

        ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.SetUpdateSecondCallback(UpdateButtonPerSec);
        ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.SetUpdateCompleteCallback(UpdateButtonCooldownComplete);

        ManagerBase<ShopManager>.Instance.OnShopItemPurchased += this.UpdateButtonState;
        ManagerBase<AdManager>.Instance.m_onPublicWatchAdCallback += OnWatchAdCallback;

        m_reminder.DeactivateReminder();
    }

    /// <summary>
    /// Update daily chest cooldown
    /// </summary>
    /// <param name="item"></param>
    public void UpdateButtonState(ShopItem item)
    {
        // Purchases of any other item type are ignored, so only daily-chest purchases change this
        // row.
        if (item.itemType != ShopItem.ItemType.DailyChest) return;

        // When the chest is claimable, the ad line is hidden, the shop's chest tab reminder is
        // toggled and the text becomes the open-now label. Otherwise the countdown shows, and the
        // ad line appears only while ChestManager reports an ad is available.
        if(ManagerBase<ChestManager>.Instance.IsReadyToClaim())
        {
            UpdateStatusTxt(false);
            ManagerBase<StageManagerUI>.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Chest);
            m_cooldownTxt.text = Language.Get("ui_text_opennow", "Game");
        }
        else
        {
            m_cooldownTxt.text = ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType();
            
            if (ManagerBase<ChestManager>.Instance.IsWatchAdAvailable)
            {
                UpdateStatusTxt(true);
            }
            else
            {
                UpdateStatusTxt(false);
            }
        }
    }

    private void OnWatchAdCallback(bool success)
    {
        // Refreshes only when the ad succeeded and this row's own object is active.
        if(gameObject.activeSelf && success)
        {
            UpdateButtonState(m_chestItem);
        }
    }

    /// <summary>
    /// true shows the ad line and moves the cooldown text down to y -1.31; false hides the ad line
    /// and puts the text back at -1.21. Only y changes.
    /// </summary>
    private void UpdateStatusTxt(bool flag)
    {
        if (flag)
        {
            m_watchAdTxt.gameObject.SetActive(true);
            Vector3 pos = m_cooldownTxt.transform.localPosition;
            pos.y = -1.31f;
            m_cooldownTxt.transform.localPosition = pos;
        }
        else
        {
            m_watchAdTxt.gameObject.SetActive(false);
            Vector3 pos = m_cooldownTxt.transform.localPosition;
            pos.y = -1.21f;
            m_cooldownTxt.transform.localPosition = pos;
        }
    }

    public void UpdateButtonCooldownComplete()
    {
        UpdateButtonState(m_chestItem);
    }

    /// <summary>
    /// Runs each second from the cooldown and only redraws the countdown; switching to the ready
    /// state happens in UpdateButtonCooldownComplete.
    /// </summary>
    public void UpdateButtonPerSec()
    {
        m_cooldownTxt.text = ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.DisplayHourType();
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        if (ManagerBase<ChestManager>.Instance.m_dailyChestCooldown.IsComplete())
        {
            ManagerBase<StageManagerUI>.Instance.DisplayChestPopUp(m_chestItem, StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            // Daily chest cooldown
            ManagerBase<StageManagerUI>.Instance.DisplayChestPopUp(m_chestItem, StageManagerUI.POP_STYLE.Stack);
        }
    }
}
