/*
 * Shows one shop offer that trades gems for light seeds, using a two-tap buy. Init stores the
 * offer data and a completion callback, then fills the icon, texts and price labels. OnUpdate
 * clears any armed confirmation and shows the buy button or the not-enough button, depending on
 * the player's gems. The first OnClickBuy only arms the confirmation. The second one spends the
 * gems, grants the seeds, calls the callback, shows a popup, sends analytics and saves the game.
 */
using UnityEngine;

public class ShopLightSeedItemUI : MonoBehaviour
{
    public MaterialShopPage m_materialShopPage;
    public tk2dSprite m_icon;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descTxt;
    public tk2dTextMesh m_btnStateTxt;
    public ShopButton m_buyButton;
    public ShopButton m_notEnoughBuyButton;

    private GuildShopData m_data;
    private Callback m_onPurchaseComplete;

    bool m_waitingForConfirmation;
    /// <summary>
    /// Setting this flag also sets the buy button's enabled state to the opposite of the flag and
    /// swaps the label between the confirm text and the buy text, so the label always matches the
    /// flag.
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

    public void Init(GuildShopData data, Callback onPurchaseComplete)
    {
        m_data = data;
        m_onPurchaseComplete = onPurchaseComplete;

        m_buyButton.Init();
        m_notEnoughBuyButton.Init();

        PopulateInfo();
    }

    void PopulateInfo()
    {
        m_icon.SetSprite(m_data.m_icon.SpriteName);

        m_nameTxt.text = m_data.ItemName;
        m_descTxt.text = m_data.ItemDesc;
        m_buyButton.SetText(m_data.m_cost.ToString(), true);
        m_notEnoughBuyButton.SetText(m_data.m_cost.ToString(), true);

        // Exactly one of the two buttons ends up active, and an equal balance counts as enough:
        // with 100 gems and a cost of 100, the buy button shows.
        bool enoughGem = ManagerBase<PlayerManager>.Instance.m_gem >= m_data.m_cost;
        m_buyButton.gameObject.SetActive(enoughGem);
        m_notEnoughBuyButton.gameObject.SetActive(!enoughGem);
    }

    public void OnUpdate()
    {
        // A refresh drops a pending confirmation, so the next tap starts the two-step purchase
        // again from the beginning.
        WaitingForConfirmation = false;

        bool enoughGem = ManagerBase<PlayerManager>.Instance.m_gem >= m_data.m_cost;
        m_buyButton.gameObject.SetActive(enoughGem);
        m_notEnoughBuyButton.gameObject.SetActive(!enoughGem);
    }

    #region Callback
    public void OnClickBuy()
    {
        // The first tap only plays a sound and arms the confirmation; nothing is charged until a
        // second tap arrives while the flag is set.
        if (!WaitingForConfirmation)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
            WaitingForConfirmation = true;

            return;
        }

        // The balance is checked again because it can change between the two taps; when it is
        // short, this returns quietly and leaves the confirmation armed.
        if (ManagerBase<PlayerManager>.Instance.m_gem < m_data.m_cost)
            return;

        // Gems are deducted as a negative amount before the seeds are granted.
        ManagerBase<PlayerManager>.Instance.AddGems(-m_data.m_cost, true);

        ManagerBase<GuildManager>.Instance.AddLightSeed(m_data.m_rewardValue, false);

        // The owner's callback runs right after the grant, before the popup and analytics.
        if (m_onPurchaseComplete != null)
            m_onPurchaseComplete();

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);

        ManagerBase<StageManagerUI>.Instance.DisplayLightSeedPurchasePopUp(true, StageManagerUI.POP_STYLE.Stack);

        // Each purchase logs two entries under the same item id: the gem cost as a sink and the
        // seed amount as a source.
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, m_data.m_cost, "Guild", "IAPLightSeed_" + m_data.m_id);
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.LightSeed, m_data.m_rewardValue, "Guild", "IAPLightSeed_" + m_data.m_id);

        // The flag is cleared before the save, so the row returns to its buy label.
        WaitingForConfirmation = false;

        SaveSystem.SaveGame(true);
    }

    public void OnClickNotEnoughButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);

        // The shortfall is passed to the popup: for example, a cost of 300 with 120 gems gives
        // 180.
        int notEnoughGem = m_data.m_cost - ManagerBase<PlayerManager>.Instance.m_gem;
        ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(notEnoughGem, StageManagerUI.POP_STYLE.Stack);
    }
    #endregion
}
