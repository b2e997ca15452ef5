/*
 * One chest entry in the shop list: Init stores the chest, prepares the buy button and fills name,
 * icon and price, and a purchase tap plays a sound and opens the chest popup for that chest
 * through the UI manager.
 */
using UnityEngine;

public class ChestShopItemUI : MonoBehaviour
{
    public tk2dSprite m_chestIconSprite;
    public tk2dTextMesh m_chestNameTxt;
    public IconText m_priceTxt;
    public ButtonBase m_buyButton;

    private ChestShopItem m_chestItem;
    
    public void Init(ChestShopItem item)
    {
        m_chestItem = item;

        m_buyButton.Init();

        m_chestNameTxt.text = m_chestItem.Name;
        m_chestIconSprite.SetSprite(m_chestItem.spriteName);
        m_priceTxt.SetText(m_chestItem.price.ToString(), true);
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<StageManagerUI>.Instance.DisplayChestPopUp(m_chestItem);
    }
}
