/*
 * Shows a shop offer that sells a random batch of guild materials for light seeds, using a two-tap
 * buy. Init sets up the buttons and writes the icon, description and cost once, but does not
 * choose which button is visible; OnUpdate does that and also clears the confirmation. The second
 * tap of OnClickBuy deducts the seeds, rolls materials through GuildManager using the offer's rare
 * chance and amount, shows them in a discover popup, logs analytics and saves.
 */
using UnityEngine;

public class ShopRandomMaterialItemUI : MonoBehaviour
{
    public MaterialShopPage m_materialShopPage;
    public tk2dSprite m_shopIconSprite;
    public tk2dTextMesh m_shopDescTxt;
    public tk2dTextMesh m_btnStateTxt;
    public ShopButton m_buyButton;
    public ShopButton m_notEnoughBuyButton;

    bool m_waitingForConfirmation;
    /// <summary>
    /// Setting the flag sets the buy button's enabled state to the opposite of the flag and swaps
    /// its label between the confirm text and the buy text.
    /// </summary>
    public bool WaitingForConfirmation
    {
        get { return m_waitingForConfirmation; }
        set
        {
            m_waitingForConfirmation = value;
            m_buyButton.EnableButton(!m_waitingForConfirmation);
            if (m_waitingForConfirmation)
                m_btnStateTxt.text = Language.Get("ui_buttontext_confirm", "Game");
            else
                m_btnStateTxt.text = Language.Get("ui_text_buy", "Game");
        }
    }

    private GuildShopMaterialData m_data;

    public void Init(GuildShopMaterialData data)
    {
        m_buyButton.Init();
        m_notEnoughBuyButton.Init();

        m_data = data;

        int cost = m_data.m_cost;
        m_shopIconSprite.SetSprite(m_data.m_icon.SpriteName);
        m_shopDescTxt.text = m_data.ItemDesc;
        m_buyButton.SetText(cost.ToString(), true);
        m_notEnoughBuyButton.SetText(cost.ToString(), true);
    }

    public void OnUpdate()
    {
        WaitingForConfirmation = false;

        // An equal balance counts as enough: with 50 seeds and a cost of 50, the buy button shows.
        bool enoughLightSeed = ManagerBase<GuildManager>.Instance.m_lightSeed >= m_data.m_cost;
        m_buyButton.gameObject.SetActive(enoughLightSeed);
        m_notEnoughBuyButton.gameObject.SetActive(!enoughLightSeed);
    }

    #region Callback
    public void OnClickBuy()
    {
        if (!WaitingForConfirmation)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            WaitingForConfirmation = true;
            return;
        }

        // When the seeds fall short on the confirming tap, a notice popup appears and the method
        // returns with the confirmation still armed.
        if (ManagerBase<GuildManager>.Instance.m_lightSeed < m_data.m_cost)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_text_notenoughlightseed", "Game"), null, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        // Seeds are deducted before the roll, and the rolled array goes straight to the discover
        // popup.
        ManagerBase<GuildManager>.Instance.AddLightSeed(-m_data.m_cost, true);

        GuildPurchasedMaterial[] mats = ManagerBase<GuildManager>.Instance.GetRandomMaterial(m_data.m_rareChance, m_data.m_amount);

        ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(mats, StageManagerUI.POP_STYLE.Stack);

        // Only the seed sink is logged; the materials received are not logged here.
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.LightSeed, m_data.m_cost, "Guild", "BuyRandomMaterial");
        SaveSystem.SaveGame(true);
    }

    public void OnClickNotEnoughButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
        ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_text_notenoughlightseed", "Game"), null, StageManagerUI.POP_STYLE.Stack);
    }
    #endregion
}
