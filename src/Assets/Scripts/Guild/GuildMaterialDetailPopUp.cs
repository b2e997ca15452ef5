/*
 * Shows one guild material and, for any rarity other than Normal, lets the player convert a chosen
 * quantity of a lower material plus light seed into it. SetMaterialData must run before Open,
 * because Open, Focus, PopulateInfo and Close all read m_matData. Each stepper click changes
 * m_upgradeQuantity and then refreshes the cost text and the buy button from GuildManager. While a
 * non-Normal material is shown, the popup listens to GuildManager's light seed event so the buy
 * button follows balance changes. OnClickBuy updates both material counts and light seed, opens
 * the discover popup and saves the game.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class GuildMaterialDetailPopUp : PopUpBase
{
    /// <summary>
    /// Upper bound of the quantity stepper; the plus and minus buttons wrap around between 1 and
    /// this value.
    /// </summary>
    public const int MAX_PURCHASE = 99;
    public tk2dSprite m_previousIcon;
    public tk2dSprite m_nextIcon;

    public tk2dTextMesh m_previousCostTxt;
    public tk2dTextMesh m_nextCostTxt;

    public tk2dTextMesh m_previousOwnedTxt;
    public tk2dTextMesh m_nextOwnedTxt;

    public tk2dTextMesh m_upgradeAmountTxt;

    public GameObject m_normalMaterialPanel;
    public tk2dSprite m_normalMaterialIcon;

    public GameObject m_upgradePanel;

    public ButtonBase m_plusBtn;
    public ButtonBase m_minusBtn;
    public ButtonBase m_maxBtn;
    public ButtonBase m_okBtn;

    public ShopButton m_buyButton;
    public GameObject m_notEnoughMatGO;

    private MaterialData m_matData;
    /// <summary>
    /// Quantity chosen for the conversion, held in an anti-cheat obscured int and reset to 1 on
    /// every Open.
    /// </summary>
    private ObscuredInt m_upgradeQuantity;

    private bool m_isGemObtainTxtAnimating;
    private bool m_isLightSeedObtainTxtAnimating;

    public override void Init()
    {
        m_plusBtn.Init();
        m_minusBtn.Init();
        m_maxBtn.Init();
        m_okBtn.Init();
        m_buyButton.Init();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before Open, since every lifecycle method branches on this data's rarity.
    /// </summary>
    public void SetMaterialData(MaterialData matData)
    {
        m_matData = matData;
    }

    public void QuantityInputFieldOnEndEdit()
    {
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        // Close removes the handler under the same rarity test, so each add is paired with a
        // removal as long as the material data is not replaced while the popup is open.
        if(m_matData.m_rarity != MaterialData.RARITY.Normal)
        {
            ManagerBase<GuildManager>.Instance.m_onUpdateLightSeedUI += UpdateLightSeed;
        }
        gameObject.SetActive(true);
        // Reset before PopulateInfo so the first values shown are for a quantity of 1.
        m_upgradeQuantity = 1;
        PopulateInfo();
    }

    /// <summary>
    /// Re-reads owned counts and costs whenever the popup regains focus.
    /// </summary>
    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        if (m_matData.m_rarity != MaterialData.RARITY.Normal)
        {
            ManagerBase<GuildManager>.Instance.m_onUpdateLightSeedUI -= UpdateLightSeed;
        }
        gameObject.SetActive(false);
        return true;
    }

    private void UpdateCostTxt()
    {
        // The left label shows how much of the lower material the chosen quantity consumes; it
        // turns red when the player owns too little of it.
        int spriteCost = ManagerBase<GuildManager>.Instance.GetMaterialConvertCost(m_matData.m_id, m_upgradeQuantity);
        if (ManagerBase<GuildManager>.Instance.IsEnoughMaterial(m_matData.m_id, m_upgradeQuantity))
        {
            m_previousCostTxt.color = Color.white;
        }
        else
        {
            m_previousCostTxt.color = Color.red;
        }
        m_previousCostTxt.text = spriteCost.ToString();
        // The right label shows how many units will be produced, not a cost.
        m_nextCostTxt.text = m_upgradeQuantity.ToString();
    }

    /// <summary>
    /// Updates the light seed.
    /// Used when lightseed quantity changes, but this pop up is still open.
    /// </summary>
    private void UpdateLightSeed()
    {
        UpdateBuyButton();
    }

    private void PopulateInfo()
    {
        // Normal materials have no upgrade path, so they get the simple panel with just their
        // icon.
        if (m_matData.m_rarity != MaterialData.RARITY.Normal)
        {
            m_normalMaterialPanel.SetActive(false);
            m_upgradePanel.SetActive(true);

            // The left icon is the material consumed (the upgrade cost's data) and the right icon
            // is the material produced.
            m_previousIcon.SetSprite(m_matData.m_upgradeCost.m_data.m_spriteData.SpriteName);
            m_nextIcon.SetSprite(m_matData.m_spriteData.SpriteName);

            m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
            UpdateOwnedTxt();

            UpdateCostTxt();
            UpdatePriceTxt();
            UpdateBuyButton();
        }
        else
        {
            m_normalMaterialIcon.SetSprite(m_matData.m_spriteData.SpriteName);
            m_normalMaterialPanel.SetActive(true);
            m_upgradePanel.SetActive(false);
        }
    }

    private void UpdateBuyButton()
    {
        // If the lower material runs short, the buy button is hidden and the not-enough message is
        // shown; otherwise the button stays visible, is disabled when light seed is short, and is
        // labelled with the light seed cost.
        bool isEnoughMaterial = ManagerBase<GuildManager>.Instance.IsEnoughMaterial(m_matData.m_id, m_upgradeQuantity);
        m_buyButton.gameObject.SetActive(isEnoughMaterial);
        m_notEnoughMatGO.SetActive(!isEnoughMaterial);
        if (isEnoughMaterial)
        {
            int leightSeedCost = ManagerBase<GuildManager>.Instance.GetLightSeedConvertCost(m_matData.m_id, m_upgradeQuantity);
            m_buyButton.EnableButton((ManagerBase<GuildManager>.Instance.m_lightSeed >= leightSeedCost));
            m_buyButton.SetText(leightSeedCost.ToString(), true);
        }
    }

    /// <summary>
    /// Updates the price text.
    /// </summary>
    private void UpdatePriceTxt()
    {
    }

    /// <summary>
    /// Updates the owned text.
    /// </summary>
    private void UpdateOwnedTxt()
    {
        if (m_matData.m_rarity != MaterialData.RARITY.Normal)
        {
            // Each owned label reads GuildManager's current count, so both refresh after a
            // purchase once the popup is populated again.
            GuildMaterial material = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_id);
            GuildMaterial upgradeMaterial = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_upgradeCost.m_data.m_id);
            m_previousOwnedTxt.text = string.Format("{0}: {1}", Language.Get("ui_text_owned", "Game"), upgradeMaterial.m_quantity);
            m_nextOwnedTxt.text = string.Format("{0}: {1}", Language.Get("ui_text_owned", "Game"), material.m_quantity);
        }
    }

    public void OnClickPlus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // Example: at 99 a click gives 100, which exceeds MAX_PURCHASE and wraps to 1.
        ++m_upgradeQuantity;
        if (m_upgradeQuantity > MAX_PURCHASE)
        {
            m_upgradeQuantity = 1;
        }
        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateCostTxt();
        UpdateBuyButton();
    }

    public void OnClickMinus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // Example: at 1 a click gives 0, which wraps to 99.
        --m_upgradeQuantity;
        if (m_upgradeQuantity < 1)
        {
            m_upgradeQuantity = MAX_PURCHASE;
        }
        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateCostTxt();
        UpdateBuyButton();
    }

    public void OnClickMax()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // The value from GuildManager is used as is, without the 1 to 99 wrap the stepper buttons
        // apply.
        m_upgradeQuantity = ManagerBase<GuildManager>.Instance.GetMaxMaterialCount(m_matData.m_id);
        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateCostTxt();
        UpdateBuyButton();
    }

    /// <summary>
    /// Raises the click buy event.
    /// </summary>
    public void OnClickBuy()
    {
        // Costs are recomputed at click time from the current quantity instead of being read from
        // the labels.
        int materialCost = ManagerBase<GuildManager>.Instance.GetMaterialConvertCost(m_matData.m_id, m_upgradeQuantity);
        int lightSeedCost = ManagerBase<GuildManager>.Instance.GetLightSeedConvertCost(m_matData.m_id, m_upgradeQuantity);

        ///Currency not enough
        if (ManagerBase<GuildManager>.Instance.m_lightSeed < lightSeedCost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughLightSeedPopUp(StageManagerUI.POP_STYLE.Stack);
        }
            
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
            ///Record
            ManagerBase<GuildManager>.Instance.AddMaterial(m_matData.m_id, m_upgradeQuantity);
            ManagerBase<GuildManager>.Instance.AddMaterial(m_matData.UpgradeMatId, -materialCost);
            ManagerBase<GuildManager>.Instance.DecreaseUpdateTime(50f);
            ManagerBase<GuildManager>.Instance.AddLightSeed(-lightSeedCost, true);

            ///Show acquire
            GuildPurchasedMaterial[] material = new GuildPurchasedMaterial[1];
            GuildPurchasedMaterial purchasedMaterial = new GuildPurchasedMaterial();
            purchasedMaterial.m_data = m_matData;
            purchasedMaterial.m_amount = m_upgradeQuantity;

            material[0] = purchasedMaterial;

            ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(material, StageManagerUI.POP_STYLE.Stack);

            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.LightSeed, lightSeedCost, "Guild", "UpgradeMaterial");
            // Saving comes after every counter has changed, so the saved state includes the whole
            // purchase.
            SaveSystem.SaveGame(true);
        }
    }

    /// <summary>
    /// Closing goes through StageManagerUI's popup handling rather than calling Close directly.
    /// </summary>
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
