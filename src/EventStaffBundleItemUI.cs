/*
 * Shows a real-money staff chest bundle with a localized title and description, the staff quantity
 * and the store price. A purchase click is forwarded as the product identifier and cart type. Init
 * looks up the shop item and sets up the optional promo attachment. UpdateContent takes the
 * purchased flag from the caller instead of checking ownership, and SetState swaps the buy button
 * for the purchased marker.
 */
using UnityEngine;

public class EventStaffBundleItemUI : MonoBehaviour {

    public enum STATE { Purchaseable, Purchased }

    // Settings
    [Header("Settings")]
    public string m_productIdentifier;
    public ShopCartType m_cartType;

    // General
    [Header("General")]
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descTxt;
    public tk2dTextMesh m_priceTxt;
    public IconText m_staffAmountTxt;
    public ButtonBase m_buyButton;
    public GameObject m_purchasedGO;
    public EventChestStaffPromoAttachment m_promoAttachment;

    /// <summary>
    /// Localization keys looked up in the Events table during Init.
    /// </summary>
    public string m_titleKeyString = "event_christmas_iap_pack1_title";
    public string m_descKeyString = "event_christmas_iap_pack1_title";

    // Private Callback
    private Callback<string, ShopCartType> m_onClickPurchase;
    private ChestShopItem m_chestShopItem;

    public void Init(Callback<string, ShopCartType> onClickPurchase)
    {
        m_onClickPurchase = onClickPurchase;
        m_buyButton.Init();
        m_titleTxt.text = Language.Get(m_titleKeyString, "Events");
        m_descTxt.text = Language.Get(m_descKeyString, "Events");
        // The identifier must name a chest item, since the result is used directly below and again
        // for the price.
        m_chestShopItem = ShopManager.Instance.FindItem(m_productIdentifier) as ChestShopItem;
        m_staffAmountTxt.SetText(string.Format("x {0}", m_chestShopItem.m_staffQuantity), true, false);

        if (m_promoAttachment != null)
        {
            m_promoAttachment.Init();
        }
    }

    public void UpdateContent(bool purchased)
    {
        if (purchased)
        {
            SetState(STATE.Purchased);
        }
        else
        {
            SetState(STATE.Purchaseable);
        }
    }

    private void SetState(STATE state)
    {
        switch (state)
        {
            case STATE.Purchaseable:
                m_buyButton.gameObject.SetActive(true);
                m_purchasedGO.SetActive(false);
                m_priceTxt.text = m_chestShopItem.FormattedPrice;

                // The promo attachment is optional; when present, its price refreshes only in the
                // purchaseable state.
                if (m_promoAttachment != null)
                {
                    m_promoAttachment.UpdateContent();
                }
                break;
            case STATE.Purchased:
                m_buyButton.gameObject.SetActive(false);
                m_purchasedGO.SetActive(true);
                break;
        }
    }

    public void OnClickPurchase()
    {
        // The sound plays even when no callback is set.
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        if (m_onClickPurchase != null)
        {
            m_onClickPurchase(m_productIdentifier, m_cartType);
        }
    }
}
