/*
 * Drives one daily gem shop entry. Init stores the item, fills in the icon, name and description,
 * and subscribes to shop purchase events. UpdateButtonContent switches the buy button between the
 * formatted price with bonus text and a disabled Claim label, depending on whether the daily gem
 * pack is already bought. A matching purchase event refreshes the button and opens the daily gem
 * popup and the purchase result UI.
 */
using UnityEngine;

public class GemDailyShopItemUI : MonoBehaviour
{
    public tk2dSprite m_spriteIcon;

    public tk2dTextMesh m_productNameTxt;

    public tk2dTextMesh m_descTxt;

    public tk2dTextMesh m_bonusTxt;

    public CommonButton m_buyButton;


    [Header("Promo Settings")]
    public tk2dTextMesh m_promoPriceTxt;

    public tk2dTextMesh m_promoTimerTxt;

    public tk2dTextMesh m_oriPriceTxt;

    public ReminderUIScript m_reminder;
    public GameObject m_normalGroup;
    public GameObject m_promoGroup;

    private GemDailyShopItem m_gemDailyItem;


    public void Init(GemDailyShopItem gemItem, Callback onClickPurchase = null)
    {
        m_gemDailyItem = gemItem;
        m_buyButton.Init();
        m_reminder.gameObject.SetActive(false);

        ShopManager.Instance.OnShopItemPurchased += OnShopPurchased;

        UpdateMainContent();
    }

    private void UpdateMainContent()
    {
        m_spriteIcon.SetSprite(m_gemDailyItem.spriteName);
        m_productNameTxt.text = m_gemDailyItem.Name;
        m_descTxt.text = m_gemDailyItem.Description;
    }

    private void ChangeToPromoOffer()
    {
        if (m_gemDailyItem.m_discountEnabledDelegate != null && m_gemDailyItem.m_discountEnabledDelegate() == true) {
            m_gemDailyItem = ShopManager.Instance.FindItem("com.evmevan.lightaway.dailygempromo") as GemDailyShopItem;
        }
    }


    public void UpdateButtonContent()
    {
        // Both states show the normal group and hide the promo group. The bought state shows Claim
        // with the button disabled. The other state shows the price and fills the bonus format
        // with the daily gem original value.
        if (DailyGemManager.Instance.IsPurchased) {
            m_normalGroup.SetActive(true);
            m_promoGroup.SetActive(false);
            m_buyButton.SetText("Claim");
            m_buyButton.EnableButton(false);
        }
        else {
            m_normalGroup.SetActive(true);
            m_promoGroup.SetActive(false);
            m_buyButton.SetText(m_gemDailyItem.FormattedPrice);
            m_bonusTxt.text = string.Format(m_gemDailyItem.BonusDescription, ShopManager.Instance.GetDailyGemOriValue);
        }
    }


    private void OnShopPurchased(ShopItem shopItem)
    {
        // Purchase events arrive for every shop item. A hidden entry ignores them, and only a
        // matching shortKey triggers the refresh and the popups.
        if (gameObject.activeInHierarchy == false) {
            return;
        }

        if (m_gemDailyItem.shortKey == shopItem.shortKey) {
            UpdateButtonContent();
            StageManagerUI.Instance.DisplayDiamondAngelOfferButton(false);
            StageManagerUI.Instance.DisplayDailyGemPopUp(StageManagerUI.POP_STYLE.Stack);

            StageManagerUI.Instance.DisplayShopItemPurchaseDiscoverUI(shopItem, StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    public void OnClickPurchase()
    {
        // Once the pack is bought, tapping opens the daily gem popup instead of buying again.
        // Otherwise the purchase is requested: analytics (for IAP items only) and the save run in
        // the request's callback, while the main content is refreshed right after the request
        // call.
        if (DailyGemManager.Instance.IsPurchased) {
            AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);
            StageManagerUI.Instance.DisplayDailyGemPopUp(StageManagerUI.POP_STYLE.Stack);
            UpdateButtonContent();
        }
        else {
            AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
            ShopManager.Instance.RequestItemPurchase(m_gemDailyItem, CloudSaveManager.Instance.UserId, (string[] receiptValidationData) => {
                // Analytic
                if (m_gemDailyItem.isIAP) {
                    AnalyticsManager.Instance.SendBusinessAnalytics(m_gemDailyItem, receiptValidationData, ShopCartType.ShopPurchase);
                }

                SaveSystem.SaveGame();
            });
            UpdateMainContent();
        }
    }
}
