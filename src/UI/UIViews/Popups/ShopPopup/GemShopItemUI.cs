/*
 * One purchasable gem row: an init method stores the item and optional callbacks,
 * UpdateMainContent draws the icon, texts and price from the item, and the buy handler sends a
 * purchase request through ShopManager. Once that request's callback returns receipt data,
 * analytics are reported for in-app purchases.
 */
using UnityEngine;

public class GemShopItemUI : MonoBehaviour
{
    public tk2dSprite m_spriteIcon;
    public tk2dTextMesh m_productNameTxt;
    public tk2dTextMesh m_descTxt;
    public tk2dTextMesh m_bonusTxt;
    public tk2dTextMesh m_priceTxt;

    public CommonButton m_buyButton;

    private Callback m_onClickPurchase;
    private System.Action<string[]> m_purchaseCompleteCallback;

    private GemShopItem m_gemItem;

    /// <summary>
    /// True when the row is shown from the not-enough-diamond popup; it keeps the product name from
    /// being overwritten and picks the analytics cart type.
    /// </summary>
    private bool m_fromNotEnoughPopUp;

    public void Init(GemShopItem gemItem, bool isFromNotEnoughPopUp, Callback onClickPurchase = null)
    {
        m_gemItem = gemItem;
        this.m_onClickPurchase = onClickPurchase;
        m_purchaseCompleteCallback = null;
        m_fromNotEnoughPopUp = isFromNotEnoughPopUp;
        m_buyButton.Init();
        UpdateMainContent();
    }

    public void SetCustomProductName(string name)
    {
        m_productNameTxt.text = name;
    }

    /// <summary>
    /// Unlike Init, this leaves m_fromNotEnoughPopUp unchanged, and that flag is false on a freshly
    /// created row.
    /// </summary>
    public void InitWithSuccessCallback(GemShopItem gemItem, Callback onClickPurchase = null, System.Action<string[]> purchaseSuccessCallback = null)
    {
        m_gemItem = gemItem;
        this.m_onClickPurchase = onClickPurchase;
        this.m_purchaseCompleteCallback = purchaseSuccessCallback;
        m_buyButton.Init();
        UpdateMainContent();
    }

    private void UpdateMainContent()
    {
        m_spriteIcon.SetSprite(m_gemItem.spriteName);

        if (m_fromNotEnoughPopUp == false) {
            m_productNameTxt.text = m_gemItem.Name;
        }

        m_descTxt.text = m_gemItem.Description;

        m_priceTxt.text = m_gemItem.FormattedPrice;

        // A bonus such as "+10%" is shown as "(+10%)", while an empty one hides the bonus text
        // instead.
        if (m_gemItem.bonusDesc != string.Empty) {
            m_bonusTxt.text = "(" + m_gemItem.bonusDesc + ")";
        }
        else {
            m_bonusTxt.gameObject.SetActive(false);
        }
    }

    public void OnClickPurchase()
    {
        if (m_onClickPurchase != null) {
            // The caller's callback runs before the sound and the purchase request.
            m_onClickPurchase();
        }
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
        ShopManager.Instance.RequestItemPurchase(m_gemItem, CloudSaveManager.Instance.UserId, (string[] receiptValidationData) => {
            if (m_gemItem.isIAP) {
                if (m_fromNotEnoughPopUp) {
                    AnalyticsManager.Instance.SendBusinessAnalytics(m_gemItem, receiptValidationData, ShopCartType.NotEnoughDiamondPopUp);
                } else {
                    AnalyticsManager.Instance.SendBusinessAnalytics(m_gemItem, receiptValidationData, ShopCartType.ShopPurchase);
                }
            }
        });
    }

    public void RefreshItemPanel()
    {
        UpdateMainContent();
    }
}
