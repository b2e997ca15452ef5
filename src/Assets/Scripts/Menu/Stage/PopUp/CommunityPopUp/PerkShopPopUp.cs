/*
 * Shows the detail popup for one perk, with its icon, name, description and gem price, and buys it
 * on request. SetData must be called before Open. While the popup is open, a repeating routine
 * refreshes the description and price label every half second. A purchase checks the perk's own
 * enable test and the player's gems, then takes the gems, logs the spend, activates the power-up,
 * saves and closes all popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerkShopPopUp : PopUpBase
{
    public tk2dSprite m_perkSpriteIcon = null;
    public tk2dTextMesh m_perkNameTxt = null;
    public tk2dTextMesh m_perkDescTxt = null;
    public ShopButton m_buyButton = null;

    private PerkItem m_perkItem;

    public override void Init()
    {
        m_buyButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        // Reads m_perkItem, so SetData must already have run.
        m_perkSpriteIcon.SetSprite(m_perkItem.m_powerUp.m_powerUpSettings.m_iconSprite.SpriteName);
        m_perkNameTxt.text = m_perkItem.m_powerUp.m_powerUpSettings.Name;
        m_perkDescTxt.text = m_perkItem.Description;

        m_buyButton.SetText(m_perkItem.Price.ToString());

        StartCoroutine(CheckRoutine());
        // Both routines stop when Close deactivates the object, because Unity stops the coroutines
        // of inactive objects.
        StartCoroutine(ButtonDelay());
    }

    public override void Focus()
    {

    }
    
    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void SetData(PerkItem perkItem)
    {
        m_perkItem = perkItem;
    }

    /// <summary>
    /// The buy collider stays off for the first 0.5 s after opening, so a tap that opened the popup
    /// cannot also buy.
    /// </summary>
    private IEnumerator ButtonDelay()
    {
        m_buyButton.m_boxCollider.enabled = false;
        yield return new WaitForSeconds(0.5f);
        m_buyButton.m_boxCollider.enabled = true;
    }

    /// <summary>
    /// A price of 0 shows the perk's own zero-price text in place of a number.
    /// </summary>
    private void UpdateContent()
    {
        m_perkDescTxt.text = m_perkItem.Description;

        if (m_perkItem.Price > 0)
            m_buyButton.SetText(m_perkItem.Price.ToString());
        else
            m_buyButton.SetText(m_perkItem.m_zeroPriceTxt, false);
    }

    /// <summary>
    /// Order of checks: the perk's own availability test, then the gem balance; each failure plays
    /// the can't-buy sound and stops there.
    /// </summary>
    public void OnClickPurchase()
    {
        if (!m_perkItem.m_enableDelegate.Invoke())
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        if (m_perkItem.Price > (int)PlayerManager.Instance.m_gem)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            // The shortfall is taken from the displayed gem count; for example, a price of 50 with
            // 30 displayed asks for 20 more.
            int _gemNeeded = m_perkItem.Price - (int)PlayerManager.Instance.m_displayGem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(_gemNeeded, StageManagerUI.POP_STYLE.SwitchKeep);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PERK_ACTIVATE);
        // Gems are taken before the power-up activates, and the game is saved afterwards so the
        // spend and the effect are stored together.
        PlayerManager.Instance.AddGems(-m_perkItem.Price);
        AnalyticsManager.Instance.SendResourceAnalytic(ResourceFlowType.Sink,
            ResourceCurrency.Diamond,
            m_perkItem.Price,
            m_perkItem.m_analyticItemType,
            m_perkItem.m_analyticItemId);

        m_perkItem.m_powerUp.Activate();

        SaveSystem.SaveGame();
        ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();
    }

    private IEnumerator CheckRoutine()
    {
        while (true)
        {
            UpdateContent();
            yield return new WaitForSeconds(0.5f);
        }
    }

    #region Tutorial
    /// <summary>
    /// Tutorial step: moves the buy button to the highlight position, points at it, waits for a
    /// click, then puts the button back where it was.
    /// </summary>
    public IEnumerator ClickPurchaseStardustRain()
    {
        TutorialPointer _pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        Vector3 _oldPos = m_buyButton.transform.position;
        m_buyButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(_oldPos);

        _pointer.Point(m_buyButton.transform.position);

        yield return new WaitForClick(m_buyButton.m_tk2dUIItem);

        m_buyButton.transform.position = _oldPos;

        _pointer.Deactivate();
    }
    #endregion
}
