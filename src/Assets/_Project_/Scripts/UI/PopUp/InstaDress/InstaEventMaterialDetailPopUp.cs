/*
 * Lets the player buy one event material with event tokens. The caller sets the material with
 * SetMaterialData before Open. Open resets the quantity to 1, and PopulateInfo fills in the icon,
 * owned count, remaining stock, token balance and buy button. Plus, minus and max change the
 * quantity within the remaining stock, and each change re-checks affordability through
 * UpdateBuyButton. OnClickBuy checks the cost again, credits the material, records the purchase on
 * the mission, shows a discovery popup and saves.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;
using UnityEngine;

public class InstaEventMaterialDetailPopUp : PopUpBase
{
    private MaterialData m_matData;

    /// <summary>
    /// Unit token price by rarity. An unmatched rarity or a price below 1 becomes 1, which also
    /// keeps the division in UpdateMaxUpgradeQuantity away from zero.
    /// </summary>
    public int TokenCost
    {
        get
        {
            int tokenCost = 0;

            switch (m_matData.m_rarity)
            {
                case MaterialData.RARITY.Epic: tokenCost = m_eventMission.EpicMaterialTokenPrice; break;
                case MaterialData.RARITY.Rare: tokenCost = m_eventMission.RareMaterialTokenPrice; break;
                case MaterialData.RARITY.Normal: tokenCost = m_eventMission.NormalMaterialTokenPrice; break;
            }

            if (tokenCost < 1) tokenCost = 1;

            return tokenCost;
        }
    }

    // reference
    [Header("Material UI")]
    public tk2dSprite m_previousIcon;
    public tk2dTextMesh m_previousOwnedTxt;

    [Header("Upgrade")]
    public tk2dTextMesh m_upgradeAmountTxt;
    public GameObject m_upgradePanel;
    public ButtonBase m_plusBtn;
    public ButtonBase m_minusBtn;
    public ButtonBase m_maxBtn;
    public ShopButton m_buyButton;
    public GameObject m_notEnoughMatGO;
    public tk2dTextMesh m_matLeftTxt;
    public IconText m_ownTokenTxt;

    // variable
    private EvtInstaDress m_eventMission;

    // Variables
    ObscuredInt m_upgradeQuantity;

    public override void Init()
    {
        m_plusBtn.Init();
        m_minusBtn.Init();
        m_maxBtn.Init();
        m_buyButton.Init();

        // Get Event Mission
        EventMission evtMission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, out evtMission))
        {
            m_eventMission = evtMission as EvtInstaDress;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before Open, because PopulateInfo and the price read m_matData.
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

        gameObject.SetActive(true);

        m_upgradeQuantity = 1;
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);
        return true;
    }

    // ============================================ //
    // PRIVATE
    // ============================================ //

    // ========================================== //
    // UI UPDATE METHODS
    // ========================================== //
    private void UpdateLightSeed()
    {
        UpdateBuyButton();
    }

    private void PopulateInfo()
    {
        m_upgradePanel.SetActive(true);

        m_previousIcon.SetSprite(m_matData.m_spriteData.SpriteName);
        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();

        UpdateOwnedTxt();
        UpdatePriceTxt();
        UpdateBuyButton();

        UpdateStockLeft();
        m_ownTokenTxt.SetText(m_eventMission.m_tokenPoints.ToString(), true);
    }

    private void UpdateBuyButton()
    {
        // Example: a Rare price of 3 and quantity 4 cost 12, so with 10 tokens the buy button is
        // hidden and the not-enough object is shown instead.
        int totalCost = TokenCost * (int)m_upgradeQuantity;
        bool hasEnoughTokens = m_eventMission.m_tokenPoints >= totalCost;

        m_buyButton.gameObject.SetActive(hasEnoughTokens);
        m_notEnoughMatGO.SetActive(!hasEnoughTokens);

        if (hasEnoughTokens)
        {
            m_buyButton.EnableButton(hasEnoughTokens);
            m_buyButton.SetText(totalCost.ToString(), true);
        }
    }

    private void UpdatePriceTxt()
    {
    }

    private void UpdateOwnedTxt()
    {
        // The owned count comes from GuildManager, which is also where OnClickBuy adds the bought
        // material.
        var ownedMaterial = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_id);
        m_previousOwnedTxt.text = Language.Get("ui_text_owned", "Game") + ": " + ownedMaterial.m_quantity;
    }

    private void UpdateStockLeft()
    {
        string leftText = string.Format(Language.Get("ui_textformat_left", "Game"), m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        m_matLeftTxt.SetText(leftText);
    }

    // ============================================ //
    // POPUP EVENT
    // ============================================ //

    public void OnClickPlus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);

        // Wraps around: going past the remaining stock returns to 1. For example, with stock 5,
        // pressing plus at 5 shows 1.
        m_upgradeQuantity++;

        if (m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id))
        {
            m_upgradeQuantity = 1;
        }

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();

        UpdateBuyButton();
    }

    public void OnClickMinus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);

        // Wraps the other way: going below 1 jumps to the remaining stock.
        m_upgradeQuantity--;

        if (m_upgradeQuantity < 1)
        {
            m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id);
        }

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateBuyButton();
    }

    public void OnClickMax()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);

        UpdateMaxUpgradeQuantity();
    }

    private void UpdateMaxUpgradeQuantity()
    {
        // The largest affordable quantity is min(tokens / price, stock), with a floor of 1. For
        // example, 25 tokens at price 3 with stock 5 gives min(8, 5) = 5. With 2 tokens it gives
        // 0, which is raised to 1, so the not-enough state is shown.
        m_upgradeQuantity = Mathf.Min(m_eventMission.m_tokenPoints / TokenCost, m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        m_upgradeQuantity = Mathf.Max(1, m_upgradeQuantity);
        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateBuyButton();
    }

    public void OnClickBuy()
    {
        // The cost is recalculated here instead of trusting the buy button's last state.
        int totalCost = TokenCost * (int)m_upgradeQuantity;

        if (m_eventMission.m_tokenPoints >= totalCost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

            // The material is credited first, then recorded on the mission; the remaining stock is
            // read after this.
            ManagerBase<GuildManager>.Instance.AddMaterial(m_matData.m_id, (int)m_upgradeQuantity);
            m_eventMission.PurchaseMaterial(m_matData.m_id, (int)m_upgradeQuantity);

            GuildPurchasedMaterial[] guildPurchasedMaterialList = new GuildPurchasedMaterial[1];
            GuildPurchasedMaterial guildPurchasedMat = new GuildPurchasedMaterial();
            guildPurchasedMat.m_data = m_matData;
            guildPurchasedMat.m_amount = (int)m_upgradeQuantity;
            guildPurchasedMaterialList[0] = guildPurchasedMat;

            // If the stock is now exhausted the popup closes; otherwise the chosen quantity is
            // lowered to fit the new remaining stock.
            if (m_eventMission.GetRemainingMaterialCount(m_matData.m_id) <= 0)
            {
                OnClickClose();
            }
            else if (m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id))
            {
                m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id);
                m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
                UpdateBuyButton();
            }

            ManagerBase<AnalyticsManager>.Instance.EventItemExchange(m_matData.AnalyticName, totalCost, "INSTA_DRESS_2020");
            // The discovery popup receives a one-entry list describing this purchase, and the game
            // is saved afterwards.
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(guildPurchasedMaterialList);

            SaveSystem.SaveGame();
        }
    }

    // Close Button
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
