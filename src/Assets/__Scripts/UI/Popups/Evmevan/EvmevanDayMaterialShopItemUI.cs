/*
 * One material in an event shop grid. Init shows its icon and price, and ToggleItem swaps the
 * price for a sold-out marker. A click opens the material's detail pop-up with the same price.
 */
using UnityEngine;

public class EvmevanDayMaterialShopItemUI : MonoBehaviour
{
    public tk2dSprite m_icon;
    public IconText m_priceIconTxt;
    public GameObject m_soldOutGO;
    public ButtonBase m_buttonBase;

    private MaterialData m_data;
    private int m_price;

    public MaterialData Data
    {
        get { return m_data; }
    }

    public void Init(MaterialData data, int price)
    {
        m_data = data;
        m_price = price;

        m_buttonBase.Init();
        m_icon.SetSprite(m_data.m_spriteData.SpriteName);
        m_priceIconTxt.SetText(m_price.ToString(), true, false);
    }

    // Shows the item as buyable, or sold out once its event stock is used up
    public void ToggleItem(bool available)
    {
        m_soldOutGO.SetActive(!available);
        m_priceIconTxt.gameObject.SetActive(available);
    }

    public void OnClickItemUI()
    {
        // Buying happens in the stacked detail pop-up, not in this item.
        ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayMaterialDetailPopUp(m_data, m_price, StageManagerUI.POP_STYLE.Stack);
    }
}
