/*
 * Shows the premium Spirit of the Staff item. Init fills the name and description once and
 * subscribes to shop purchases. UpdateUI swaps the purchase button for a purchased marker and
 * shows the store's formatted price, and it runs again when this item is bought.
 */
using UnityEngine;

public class OrbPremiumUI : MonoBehaviour
{
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dTextMesh m_priceTxt;
    public ButtonBase m_purchaseButton;
    public GameObject m_purchasedGO;

    private PremiumShopItem m_item;

    public void Init()
    {
        m_item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff);
        m_nameTxt.text = m_item.Name;
        m_descriptionTxt.text = m_item.Description;
        m_purchaseButton.Init();

        ManagerBase<ShopManager>.Instance.OnShopItemPurchased += OnPurchaseIAP;
    }

    public void UpdateUI()
    {
        // The purchased state comes from the staff manager, not from the shop item.
        bool purchased = ManagerBase<StaffManager>.Instance.m_premiumOrbSlotPurchased;

        m_purchaseButton.gameObject.SetActive(!purchased);
        m_purchasedGO.SetActive(purchased);
        // The price is looked up from the shop by identifier on each update, not cached.
        m_priceTxt.text = ManagerBase<ShopManager>.Instance.FindItem(m_item.identifier).FormattedPrice;
    }

    public void OnClickPurchase()
    {
        ManagerBase<StageManagerUI>.Instance.DisplaySpiritOfStaffUIPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    private void OnPurchaseIAP(ShopItem item)
    {
        // Reference comparison, so purchases of other items are ignored.
        if (item == m_item)
            UpdateUI();
    }
}
