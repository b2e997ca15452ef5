/*
 * Holds the inspector references the page's other parts use: the parent for cloned material items,
 * the IAP bundle row, the scroll area and the templates that Init clones and then hides.
 */
using UnityEngine;

public partial class MaterialShopPage : MonoBehaviour, IGuildShop
{
    [Header("General")]
    public Transform                                    m_container;

    [Header("Material Group")]
    public GameObject                                   m_shopMaterialItemUISample;

    [Header("IAP Group")]
    public ShopMatBundleIAPItemUI                       m_shopMatBundleIAPItemUI;

    [Header("Light Seed Group")]
    public tk2dUIScrollableArea                         m_lightSeedScrollableArea;
    public GameObject                                   m_shopRandomMaterialItemUISample;
    /// <summary>
    /// Each template is cloned once for each entry in the guild settings.
    /// </summary>
    public GameObject                                   m_shopLightSeedItemUISample;
}
