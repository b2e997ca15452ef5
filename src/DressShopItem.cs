using UnityEngine;

/// <summary>
/// From Shop UI, this is dress that users can purchase.
/// </summary>
public class DressShopItem : ShopItem
{
    /// <summary>
    /// A dress is identified by this type together with m_id, not by m_id alone.
    /// </summary>
    public DressData.DRESS_TYPE m_dressType;
    public int m_id;
}
