/*
 * Sells a chosen quantity of one guild material for token points held by the May Covid
 * heart-collection event mission. The caller sets the material and the per-unit token cost before
 * calling Open. Open resets the quantity to one and fills the icon, the owned count, the stock
 * left, the token balance and the buy button. The plus and minus buttons wrap the quantity between
 * one and the remaining stock, and Max picks the largest amount the balance and stock allow.
 * Buying adds the material to GuildManager, records the purchase on the event mission, shows the
 * discover pop-up, sends analytics and saves the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class MayCovidMaterialShopDetailPopUp : PopUpBase
{
    [Header("Material Reference")]
    public tk2dSprite m_previousIcon;
    public tk2dTextMesh m_previousOwnedTxt;

    [Header("Quantity Reference")]
    public tk2dTextMesh m_upgradeAmountTxt;
    public GameObject m_upgradePanel;

    [Header("Button References")]
    public ButtonBase m_plusBtn;
    public ButtonBase m_minusBtn;
    public ButtonBase m_maxBtn;
    public ShopButton m_buyButton;
    public GameObject m_notEnoughMatGO;

    [Header("Stock Reference")]
    public tk2dTextMesh m_matLeftTxt;
    public IconText m_ownTokenTxt;

    private MaterialData m_matData;
    private EvtMayCovidCollectHearts m_eventMission;
    /// <summary>
    /// Price of a single unit in token points; every displayed or charged price is this times
    /// m_upgradeQuantity.
    /// </summary>
    private int m_tokenCost = 0;

    /// <summary>
    /// Selected purchase quantity, kept at one or above by the click handlers.
    /// </summary>
    private ObscuredInt m_upgradeQuantity;

    public override void Init()
    {
        m_plusBtn.Init();
        m_minusBtn.Init();
        m_maxBtn.Init();
        m_buyButton.Init();

        EventMission evtMission;
        // Every later refresh and click handler reads m_eventMission, so Init must run before
        // Open; the as cast leaves it null if the mission has another type.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtMayCovidCollectHearts, out evtMission))
        {
            m_eventMission = evtMission as EvtMayCovidCollectHearts;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be set before Open, because PopulateInfo reads the sprite name and the id from it.
    /// </summary>
    public void SetMaterialData(MaterialData matData)
    {
        m_matData = matData;
    }

    public void SetTokenCost(int cost)
    {
        m_tokenCost = cost;
    }

    public void QuantityInputFieldOnEndEdit()
    {
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Each opening starts again at one unit, while Focus keeps the current quantity.
        m_upgradeQuantity = 1;

        PopulateInfo();
    }

    /// <summary>
    /// Refreshes the counts and balance without resetting the chosen quantity.
    /// </summary>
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

        m_ownTokenTxt.SetText(m_eventMission.m_tokenPoints.ToString());
    }

    /// <summary>
    /// With a cost of 5 and a quantity of 3 the price is 15, so a balance of 12 hides the buy
    /// button and shows the not-enough object instead.
    /// </summary>
    private void UpdateBuyButton()
    {
        int tokenCost = m_tokenCost * m_upgradeQuantity;
        bool hasEnoughLight = (m_eventMission.m_tokenPoints >= tokenCost);
        m_buyButton.gameObject.SetActive(hasEnoughLight);
        m_notEnoughMatGO.SetActive(!hasEnoughLight);

        if (hasEnoughLight)
        {
            m_buyButton.EnableButton(hasEnoughLight);
            m_buyButton.SetText(tokenCost.ToString());
        }
    }

    private void UpdatePriceTxt()
    {
    }

    private void UpdateOwnedTxt()
    {
        GuildMaterial material = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_id);
        m_previousOwnedTxt.text = string.Format("{0}: {1}", Language.Get("ui_text_owned"), material.m_quantity);
    }

    private void UpdateStockLeft()
    {
        string stockLeftTxt = string.Format(Language.Get("ui_textformat_left"), m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        m_matLeftTxt.SetText(stockLeftTxt);
    }

    public void OnClickPlus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);

        m_upgradeQuantity++;
        // Wraps past the stock: with 4 left, going from 4 to 5 jumps back to 1.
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

        m_upgradeQuantity--;
        // Going below one wraps to the full remaining stock.
        if (m_upgradeQuantity < 1 )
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
        // Integer division gives the affordable count; for example, 23 tokens at 5 each gives 4,
        // and with 10 left the result is 4.
        m_upgradeQuantity = Mathf.Min((int)m_eventMission.m_tokenPoints / m_tokenCost, m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        // Keeps at least one unit even when none is affordable, so UpdateBuyButton then shows the
        // not-enough object.
        m_upgradeQuantity = Mathf.Max(1, m_upgradeQuantity);

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateBuyButton();
    }

    public void OnClickBuy()
    {
        int tokenCost = m_tokenCost * m_upgradeQuantity;
        // Checks the balance again against the current quantity; if it falls short, the click does
        // nothing.
        if (m_eventMission.m_tokenPoints >= tokenCost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

            ManagerBase<GuildManager>.Instance.AddMaterial(m_matData.m_id, m_upgradeQuantity);
            // The remaining count read below comes after this purchase is recorded.
            m_eventMission.PurchaseMaterial(m_matData.m_id, m_upgradeQuantity);

            // A one-element array with the bought material and amount, for the discover pop-up.
            GuildPurchasedMaterial[] purchasedMaterials = new GuildPurchasedMaterial[1];
            GuildPurchasedMaterial guildPurchasedMaterial = new GuildPurchasedMaterial();
            guildPurchasedMaterial.m_data = m_matData;
            guildPurchasedMaterial.m_amount = m_upgradeQuantity;
            purchasedMaterials[0] = guildPurchasedMaterial;

            // When sold out the pop-up closes; otherwise the quantity is recalculated from the new
            // balance and stock. The local tokenCost still holds this purchase's price for
            // analytics.
            if (m_eventMission.GetRemainingMaterialCount(m_matData.m_id) <= 0)
            {
                OnClickClose();
            }
            else
            {
                UpdateMaxUpgradeQuantity();
            }

            ManagerBase<AnalyticsManager>.Instance.EventItemExchange(m_matData.AnalyticName, tokenCost, "MAY_COVID_19");
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(purchasedMaterials, StageManagerUI.POP_STYLE.Stack);

            // Saves once every change from this purchase is applied.
            SaveSystem.SaveGame(true);
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
