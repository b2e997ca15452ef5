/*
 * Popup that rerolls the vendor's items, either by paying a gem cost or by watching a rewarded
 * video. The purchase button's enabled state follows the player's displayed gems; it is refreshed
 * on Open, on Focus and on each gem event, and Open subscribes to that event while Close
 * unsubscribes. Both paths reroll through the vendor manager and then close the popup.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class RefreshPromptPopUp : PopUpBase
{
    /// <summary>
    /// Gem price of one refresh, held as an ObscuredInt and copied into a plain int before each
    /// comparison.
    /// </summary>
    public ObscuredInt m_refreshCost;

    public ShopButton m_purchaseButton;

    public CommonButton m_watchAdsButton;

    public override void Init()
    {
        m_purchaseButton.Init();
        m_watchAdsButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateButtonContent;
        gameObject.SetActive(true);
        UpdateButtonContent();
    }

    public override void Focus()
    {
        UpdateButtonContent();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateButtonContent;

        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// The purchase button is enabled only when the displayed gems cover the cost.
    /// </summary>
    private void UpdateButtonContent()
    {
        int cost = m_refreshCost;

        if (ManagerBase<PlayerManager>.Instance.m_displayGem < cost)
        {
            m_purchaseButton.EnableButton(false);
        }
        else
        {
            m_purchaseButton.EnableButton(true);
        }
    }

    public void OnClickPurchase()
    {
        int cost = m_refreshCost;

        if (ManagerBase<PlayerManager>.Instance.m_displayGem < cost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);

            // For example, a cost of 50 with 30 displayed gems asks for 20 more.
            int diamondsDeficit = cost - ManagerBase<PlayerManager>.Instance.m_displayGem;

            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diamondsDeficit, StageManagerUI.POP_STYLE.SwitchKeep); // Not enough gems
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

            // Gems are deducted before the vendor rerolls, and the spend is reported to analytics
            // as a diamond sink.
            ManagerBase<PlayerManager>.Instance.AddGems(-cost, true);

            //ANALYTICS
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, cost, "Vendor", "RefreshVendor");

            ManagerBase<VendorManager>.Instance.RandomizeNewItem();

            OnClickClose();
            
        }
    }

    public void OnClickWatchAds()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        // Only a successful video rerolls the items and closes the popup; on failure the popup
        // stays open.
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.VENDOR_SHOP, delegate (bool success)
        {
            if (success)
            {
                ManagerBase<VendorManager>.Instance.RandomizeNewItem();

                OnClickClose();
            }

        });
    }
}
