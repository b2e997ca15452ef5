/*
 * Shop panel for the KeepersOfTheLight premium item that switches between its unpurchased and
 * purchased look using CreatureManager's ownership flag, refreshing whenever ShopManager reports a
 * purchase of that item type; its button opens KeeperOfLightUIPopUp through StageManagerUI.
 */
using UnityEngine;

public class KeeperOfLightUI : MonoBehaviour
{
    public ButtonBase m_purchaseButton;

    public GameObject m_defaultUI;
    public GameObject m_purchasedUI;

    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descTxt;

    public Color m_defaultTitleColor;
    public Color m_purchasedTitleColor;

    public void Init()
    {
        // Each Init call adds another subscription, so calling Init twice makes UpdateUI run twice
        // per purchase.
        ManagerBase<ShopManager>.Instance.OnShopItemPurchased += OnPurchase;

        m_purchaseButton.Init();

        UpdateUI();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnPurchase(ShopItem item)
    {
        PremiumShopItem premiumItem = item as PremiumShopItem;

        // The cast yields null for non-premium items, so those and other premium types are
        // ignored.
        if (premiumItem != null && premiumItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight)
        {
            UpdateUI();
        }
    }

    public void UpdateUI()
    {
        bool getFreeEmblem = ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight;

        m_defaultUI.SetActive(!getFreeEmblem);
        m_purchasedUI.SetActive(getFreeEmblem);

        PremiumShopItem item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight);
        m_titleTxt.SetText(item.Name);
        m_titleTxt.color = getFreeEmblem ? m_purchasedTitleColor : m_defaultTitleColor;

        // The multiplier is inserted into the localized keepersofthelight_stat string from the
        // Shop table via string.Format.
        m_descTxt.SetText(string.Format(Language.Get("keepersofthelight_stat", "Shop"), ManagerBase<CreatureManager>.Instance.KeeperOfLightMultiplier));
    }
    public void OnClickPurchase()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayKeeperOfLightUIPopUp();
    }
}
