/*
 * Sells one event material for event tokens. The caller sets the material with SetMaterialData
 * before Open, and Init takes the summer fruit event mission from the event manager. Open and
 * Focus both call PopulateInfo, which fills in the icon, owned count, stock left, token balance
 * and buy button. Plus and minus step the quantity and wrap between 1 and the remaining stock,
 * while max picks the most the player can afford within that stock. Buy checks the token total
 * again, adds the material to the guild, records the purchase in the event, shows the discovery
 * pop-up and saves.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SummerDayMaterialDetailPopUp : PopUpBase
{
    public tk2dSprite m_previousIcon;
    public tk2dTextMesh m_previousOwnedTxt;
    public tk2dTextMesh m_upgradeAmountTxt;

    public GameObject m_upgradePanel;

    public ButtonBase m_plusBtn;
    public ButtonBase m_minusBtn;
    public ButtonBase m_maxBtn;
    public ShopButton m_buyButton;
    public GameObject m_notEnoughMatGO;

    // Stock left.
    public tk2dTextMesh m_matLeftTxt;
    public IconText m_ownTokenTxt;
    
    MaterialData m_matData;

    EvtSummerCollectFruit m_eventMission;

    /// <summary>
    /// Quantity chosen for the next purchase, reset to 1 on each Open and held as an ObscuredInt.
    /// </summary>
    ObscuredInt m_upgradeQuantity;

    /// <summary>
    /// Unit price, chosen by rarity from the event mission. A rarity not listed here leaves 0, and
    /// any result below 1 is raised to 1. So a Rare price of 0 becomes 1, and the division in
    /// UpdateMaxUpgradeQuantity never divides by zero.
    /// </summary>
    public int TokenCost
    {
        get
        {
            int tmpCost = 0;
            switch (m_matData.m_rarity)
            {
                case MaterialData.RARITY.Epic:
                    tmpCost = m_eventMission.EpicMaterialTokenPrice;
                    break;
                case MaterialData.RARITY.Rare:
                    tmpCost = m_eventMission.RareMaterialTokenPrice;
                    break;
                case MaterialData.RARITY.Normal:
                    tmpCost = m_eventMission.NormalMaterialTokenPrice;
                    break;
            }

            if (tmpCost < 1)
                tmpCost = 1;

            return tmpCost;
        }
    }

    public override void Init()
    {
        m_plusBtn.Init();
        m_minusBtn.Init();
        m_maxBtn.Init();
        m_buyButton.Init();

        // If no matching event mission is found, m_eventMission stays null, and every refresh and
        // click reads it.
        EventMission out_event = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtSummerCollectFruit, out out_event))
        {
            m_eventMission = out_event as EvtSummerCollectFruit;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before Open, because PopulateInfo reads m_matData for the sprite, owned count
    /// and stock.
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

        // The reset comes before PopulateInfo, so the amount text and the buy total both start
        // from one unit.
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

    void UpdateLightSeed()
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
        m_ownTokenTxt.SetText(m_eventMission.m_tokenPoints.ToString());
    }

    /// <summary>
    /// Total is unit price times quantity. With price 3 and quantity 4 the total is 12: with 10
    /// tokens the button hides and the not-enough object shows, and with 12 or more the button
    /// shows "12".
    /// </summary>
    void UpdateBuyButton()
    {
        int totalTokens = TokenCost * m_upgradeQuantity;
        bool enoughToken = m_eventMission.m_tokenPoints >= totalTokens;

        m_buyButton.gameObject.SetActive(enoughToken);
        m_notEnoughMatGO.SetActive(!enoughToken);

        if (enoughToken)
        {
            m_buyButton.EnableButton(enoughToken);
            m_buyButton.SetText(totalTokens.ToString());
        }
    }

    void UpdatePriceTxt()
    {
    }

    void UpdateOwnedTxt()
    {
        GuildMaterial matObj = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_id);
        // The owned count comes from the guild's stock of this material, not from the event.
        m_previousOwnedTxt.text = string.Format("{0}: {1}", Language.Get("ui_text_owned"), matObj.m_quantity);
    }

    void UpdateStockLeft()
    {
        // The remaining stock comes from the event mission and is inserted into the localized
        // "left" format.
        var txt = string.Format(Language.Get("ui_textformat_left"), m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        m_matLeftTxt.SetText(txt);
    }

    #region ButtonCallback.

    public void OnClickPlus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        ++m_upgradeQuantity;

        // Loop
        if (m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id))
            m_upgradeQuantity = 1;

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateBuyButton();
    }

    public void OnClickMinus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        --m_upgradeQuantity;

        // Loop
        if (m_upgradeQuantity < 1)
            m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id);

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateBuyButton();
    }

    public void OnClickMax()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        UpdateMaxUpgradeQuantity();
    }

    void UpdateMaxUpgradeQuantity()
    {
        // Tokens divided by unit price (integer division), capped by stock. With 25 tokens and
        // price 4 that gives 6; with 3 left it gives 3.
        m_upgradeQuantity = Mathf.Min((int)m_eventMission.m_tokenPoints / TokenCost, m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        // Keeps at least 1 even when nothing is affordable, so UpdateBuyButton then shows the
        // not-enough object.
        m_upgradeQuantity = Mathf.Max(1, m_upgradeQuantity);

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();

        UpdateBuyButton();
    }

    public void OnClickBuy()
    {
        // Total is computed again here, and nothing happens unless the balance covers it.
        int totalTokens = TokenCost * m_upgradeQuantity;
        // Check if player has enough tokens to purchase.
        if (m_eventMission.m_tokenPoints >= totalTokens)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

            // Purchase material success - Increase amount of mat owned by player.
            ManagerBase<GuildManager>.Instance.AddMaterial(m_matData.m_id, m_upgradeQuantity);
            //--- Increase Event MatHistory
            m_eventMission.PurchaseMaterial(m_matData.m_id, m_upgradeQuantity);

            // The discovery pop-up takes an array, so the single purchase is wrapped in one
            // element.
            GuildPurchasedMaterial[] guildMat = new GuildPurchasedMaterial[1];
            GuildPurchasedMaterial tmpPurchasedMat = new GuildPurchasedMaterial();
            tmpPurchasedMat.m_data = m_matData;
            tmpPurchasedMat.m_amount = m_upgradeQuantity;

            guildMat[0] = tmpPurchasedMat;

            // If the stock is sold out, the pop-up closes. Otherwise a quantity above the new
            // remaining count is cut down to it: buying 4 with 6 left leaves 2, so the quantity
            // becomes 2 and the UI refreshes.
            if (m_eventMission.GetRemainingMaterialCount(m_matData.m_id) <= 0)
                OnClickClose();
            else if (m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id))
            {
                m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id);
                m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
                UpdateBuyButton();
            }

            //! Analytics !
            ManagerBase<AnalyticsManager>.Instance.EventItemExchange(m_matData.AnalyticName, totalTokens, "SUMMER_2020");

            ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(guildMat);
            // Save runs last, after the material, the event record and the analytics event are all
            // updated.
            SaveSystem.SaveGame(true);
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    #endregion
}
