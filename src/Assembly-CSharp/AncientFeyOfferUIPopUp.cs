/*
 * Popup for the discounted Ancient Fey offer. Open fetches the limited-time IAP, shows the regular
 * price next to the promo price, and starts a countdown that updates once a second until the timer
 * completes. On purchase it does nothing if the fey is already owned; otherwise it requests the
 * promo item. For IAP items, the result callback sends analytics, marks the promo bought and
 * saves. It then waits until this popup is the current one before closing it.
 */
using System.Collections;
using UnityEngine;

public class AncientFeyOfferUIPopUp : PopUpBase
{
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dTextMesh m_offerTimerTxt;
    public tk2dTextMesh m_priceCutTxt;
    public tk2dTextMesh m_priceTxt;
    public CommonButton m_purchaseButton;
    public LimitedTimeIAP m_limitedIAP;

    public override void Init()
    {
        m_purchaseButton.Init();

        m_titleTxt.text = Language.Get("ancientfey_name", "Shop");
        this.gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        this.gameObject.SetActive(true);

        // Assigned here and read by UpdateTimerRoutine and the purchase callback, so Open must
        // have run before either of them.
        m_limitedIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("ANCIENT_FEY_PROMO");

        var origItem = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.AncientFey);

        // Regular price of the non-promo item, shown beside the promo price for comparison.
        m_priceCutTxt.text = origItem.FormattedPrice;
        m_priceTxt.text = m_limitedIAP.m_data.m_shopItem.FormattedPrice;

        StartCoroutine(UpdateTimerRoutine());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        this.gameObject.SetActive(false);

        return true;
    }

    private void UpdateCompletePromoTimer()
    {
        m_offerTimerTxt.text = Language.Get("ui_text_lastchance", "Game");
    }

    public void OnClickPurchase()
    {
        if (ManagerBase<AbilityManager>.Instance.OwnsAncientFey)
        {
            return;
        }

        PremiumShopItem promoItem = ManagerBase<ShopManager>.Instance.GetPremiumPromoShopItem(PremiumShopItem.PREMIUM_TYPE.AncientFey);

        // The lambda runs when ShopManager reports the purchase result for the promo item.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(promoItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            if (promoItem.isIAP)
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(promoItem, receiptValidationData, ShopCartType.ShopPurchase);

                // Once marked bought, AncientFeyOfferButtonUI.Init hides the offer button.
                m_limitedIAP.m_bought = true;
                SaveSystem.SaveGame(true);
            }

            // Closing waits until StageManagerUI reports this popup as current, so ClosePopUp acts
            // on this popup and not on one stacked above it after the purchase.
            StartCoroutine(IsLastPopUpCheck());
        });
    }

    IEnumerator IsLastPopUpCheck()
    {
        while (true)
        {
            if (ManagerBase<StageManagerUI>.Instance.CheckCurrentPopUp(this))
            {
                break;
            }

            yield return null;
        }

        OnClickClose();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private IEnumerator UpdateTimerRoutine()
    {
        while (true)
        {
            // When the timer completes, the text switches to "last chance" and the loop ends.
            if (m_limitedIAP.m_timerDuration.IsComplete())
            {
                m_offerTimerTxt.text = Language.Get("ui_text_lastchance", "Game");
                break;
            }

            m_offerTimerTxt.text = m_limitedIAP.m_timerDuration.DisplayHourType();
            // Updates once per second. The coroutine also stops when the popup's GameObject is
            // deactivated.
            yield return new WaitForSeconds(1);
        }
    }
}
