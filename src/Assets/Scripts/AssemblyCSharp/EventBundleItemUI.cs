/*
 * One purchasable bundle card in an event shop. Init localizes the title and description from the
 * Events table and looks up the bundle by product id in the shop manager. It writes chest staff
 * and orb counts and the gem count into three item labels. The buy click hands the product id and
 * cart type to the callback given to Init, and UpdateContent switches between the buy button with
 * the store price and a purchased marker.
 */
using UnityEngine;

public class EventBundleItemUI : MonoBehaviour
{
    public enum STATE
    {
        Purchaseable,
        Purchased
    }

    [Header("Settings")]
    public string m_titleKeyString = "event_christmas_iap_pack1_title";
    public string m_descKeyString = "event_christmas_iap_pack1_desc";
    public string m_productIdentifier;
    public ShopCartType m_cartType;

    [Header("General")]
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descTxt;
    public tk2dTextMesh m_item1Txt;
    public tk2dTextMesh m_item2Txt;
    public tk2dTextMesh m_item3Txt;
    public ButtonBase m_buyButton;
    public GameObject m_purchaseGO;
    public tk2dTextMesh m_priceTxt;

    Callback<string, ShopCartType> m_onClickPurchase;
    BundleShopItem m_bundleShopItem;

    public void Init(Callback<string, ShopCartType> onClickPurchase)
    {
        m_onClickPurchase = onClickPurchase;

        m_buyButton.Init();

        m_titleTxt.text = Language.Get(m_titleKeyString, "Events");
        m_descTxt.text = Language.Get(m_descKeyString, "Events");

        m_bundleShopItem = ManagerBase<ShopManager>.Instance.GetBundleItem(m_productIdentifier);

        string format = "x {0}";
        // Only chest and gem entries are shown, and other item types are skipped. A later chest or
        // gem entry overwrites the labels of an earlier one.
        for(int i=0; i < m_bundleShopItem.bundledItemTypes.Count; i++)
        {
            if (m_bundleShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.Chest)
            {
                ChestShopItem chest = m_bundleShopItem.bundledItemTypes[i] as ChestShopItem;
                m_item1Txt.SetText(string.Format(format, chest.m_staffQuantity));
                m_item2Txt.SetText(string.Format(format, chest.m_orbQuantity));
            }
            else if (m_bundleShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.Gems)
            {
                m_item3Txt.SetText(string.Format(format, m_bundleShopItem.bundledItemTypes[i].quantity));
            }
        }
    }

    public void UpdateContent(bool purchased)
    {
        if (purchased)
            SetState(STATE.Purchased);
        else
            SetState(STATE.Purchaseable);
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        // With no callback from Init the sound still plays but nothing is bought.
        if (m_onClickPurchase != null)
            m_onClickPurchase.Invoke(m_productIdentifier, m_cartType);
    }

    void SetState(STATE state)
    {
        switch (state)
        {
            case STATE.Purchaseable:
                m_buyButton.gameObject.SetActive(true);
                m_purchaseGO.SetActive(false);

                // The price text is set only in the purchasable state and reads the bundle item
                // Init looked up.
                m_priceTxt.text = m_bundleShopItem.FormattedPrice;
                break;

            case STATE.Purchased:
                m_buyButton.gameObject.SetActive(false);
                m_purchaseGO.SetActive(true);

                break;
        }

    }
}
