/*
 * Shows one perk's name, icon, description and activate button, and handles buying the perk with
 * gems. Init stores the PerkItem and fills the view. After that, each time the component is
 * enabled, a coroutine redraws the description and button every half second so prices and
 * availability stay current. OnClickUpgrade handles a purchase: it checks the perk's enable
 * delegate and the gem balance before spending gems and activating the power-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerkItemUI : MonoBehaviour
{
    public tk2dTextMesh m_abilityNameTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dSprite m_perkSprite;
    public ShopButton m_activateButton;

    [HideInInspector]
    public PerkItem m_perkItem;

    private AbilityUI m_abilityUI;

    public void Init(PerkItem perkItem, AbilityUI abilityUI)
    {
        m_perkItem = perkItem;
        m_abilityUI = abilityUI;

        m_abilityNameTxt.text = m_perkItem.m_powerUp.m_powerUpSettings.Name;
        m_perkSprite.SetSprite(m_perkItem.m_powerUp.m_powerUpSettings.m_iconSprite.SpriteName);

        m_activateButton.Init();

        UpdateDescriptionContent();
        UpdateButtonContent();
    }

    private void OnEnable()
    {
        // m_perkItem is null until Init runs, so enabling before Init starts no refresh loop.
        if (m_perkItem != null)
            StartCoroutine(CheckRoutine());
    }

    public void OnClickUpgrade()
    {
        if (!m_perkItem.m_enableDelegate())
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        // Affordability is checked against m_gem, but the shortfall below uses m_displayGem; a
        // price of 50 with 30 displayed gems asks for 20 more.
        if (m_perkItem.Price > (int)ManagerBase<PlayerManager>.Instance.m_gem)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);

            int gemNeeded = m_perkItem.Price - (int)ManagerBase<PlayerManager>.Instance.m_displayGem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemNeeded, StageManagerUI.POP_STYLE.SwitchKeep);

            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PERK_ACTIVATE);

        // The price is deducted as a negative AddGems amount and logged as a diamond sink before
        // Activate runs.
        ManagerBase<PlayerManager>.Instance.AddGems(-m_perkItem.Price, true);
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, m_perkItem.Price, m_perkItem.m_analyticItemType, m_perkItem.m_analyticItemId);

        m_perkItem.m_powerUp.Activate();

        // Only the enabled state is refreshed here; the text changes on the next refresh tick or
        // UpdateButtonContent call.
        UpdateButtonPurchasable();
    }

    private void UpdateDescriptionContent()
    {
        m_descriptionTxt.text = m_perkItem.Description;
    }

    public void UpdateButtonContent()
    {
        // Until the tutorial reaches EndOfPrefixTutorial, the button shows the unlock description.
        // After that, a positive price is shown as a number, and a price of 0 shows
        // m_zeroPriceTxt.
        if (ManagerBase<TutorialManager>.Instance.m_currStep != TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial)
        {
            m_activateButton.SetText(m_perkItem.GetUnlockDesc, false);

        }
        else
        {
            if (m_perkItem.Price > 0)
            {
                m_activateButton.SetText(m_perkItem.Price.ToString(), true);

            }
            else
            {
                m_activateButton.SetText(m_perkItem.m_zeroPriceTxt, false);
            }
        }

        UpdateButtonPurchasable();
    }

    public void UpdateButtonPurchasable()
    {
        if (m_perkItem.m_enableDelegate())
        {
            m_activateButton.EnableButton(true);
        }
        else
        {
            m_activateButton.EnableButton(false);
        }
    }

    public void UpdateOnPrestige()
    {

    }

    private IEnumerator CheckRoutine()
    {
        // Loops until the coroutine is stopped, for example when the GameObject is deactivated,
        // pausing 0.5 s between refreshes.
        while (true)
        {
            UpdateDescriptionContent();
            UpdateButtonContent();

            yield return new WaitForSeconds(.5f);
        }
    }
}
