/*
 * Creates and refreshes the scrollable rows: one random-material row for each
 * GuildShopMaterialData, then one light-seed row for each GuildShopData.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MaterialShopPage
{
    /// <summary>
    /// This single spacing also sets the gap between the bundle row and the first row.
    /// </summary>
    public float m_lsYGap = 1.5f;

    /// <summary>
    /// Row order here decides the layout order. Random-material rows always come before light-seed
    /// rows.
    /// </summary>
    List<ShopRandomMaterialItemUI> m_shopRandomMaterialUIList = new List<ShopRandomMaterialItemUI>();
    List<ShopLightSeedItemUI> m_lightSeedItemUIList = new List<ShopLightSeedItemUI>();

    void UpdateLightSeedItemUI()
    {
        for (int i = 0; i < m_shopRandomMaterialUIList.Count; i++)
        {
            m_shopRandomMaterialUIList[i].OnUpdate();
        }

        for (int i = 0; i < m_lightSeedItemUIList.Count; i++)
        {
            m_lightSeedItemUIList[i].OnUpdate();
        }
    }

    /// <summary>
    /// Called once from Init. A second call would append duplicate rows. Positions are not set
    /// here; ArrangeBottomItemUI sets them on Open.
    /// </summary>
    void PopulateLightSeedItemUI()
    {
        GuildShopMaterialData[] guildShopMaterialData = GuildSettings.Instance.m_guildShopMaterialDataList;

        for (int i = 0; i < guildShopMaterialData.Length; i++)
        {
            // Clones are parented under the scroll area's content container, so they scroll with
            // it.
            GameObject go = GameObject.Instantiate(m_shopRandomMaterialItemUISample, m_lightSeedScrollableArea.contentContainer.transform);
            ShopRandomMaterialItemUI shopLightSeedUI = go.GetComponent<ShopRandomMaterialItemUI>();

            shopLightSeedUI.Init(guildShopMaterialData[i]);

            m_shopRandomMaterialUIList.Add(shopLightSeedUI);
        }

        GuildShopData[] guildShopData = GuildSettings.Instance.m_guildShopDataList;

        for (int i = 0; i < guildShopData.Length; i++)
        {
            GameObject go = GameObject.Instantiate(m_shopLightSeedItemUISample, m_lightSeedScrollableArea.contentContainer.transform);
            ShopLightSeedItemUI shopLightSeedUI = go.GetComponent<ShopLightSeedItemUI>();

            shopLightSeedUI.Init(guildShopData[i], null);

            m_lightSeedItemUIList.Add(shopLightSeedUI);
        }
    }

}
