/*
 * Pulses a stamp in an endless punch-scale loop while enabled and shows a shop item's formatted
 * price; Init must run before UpdateContent, which reads the item it looks up.
 */
using DG.Tweening;
using UnityEngine;

public class EventChestStaffPromoAttachment : MonoBehaviour {

    public string m_oriPriceProductIdentifier;
    public GameObject m_stampGO;
    public tk2dTextMesh m_priceTxt;

    private ShopItem m_shopItem;

    private void OnEnable()
    {
        m_stampGO.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.5f, 2, 1).SetLoops(-1);
    }

    private void OnDisable()
    {
        // Stops the endless loop started in OnEnable.
        m_stampGO.transform.DOKill();
    }

    public void Init()
    {
        m_shopItem = ShopManager.Instance.FindItem(m_oriPriceProductIdentifier);
    }

    public void UpdateContent()
    {
        m_priceTxt.text = m_shopItem.FormattedPrice;
    }
}
