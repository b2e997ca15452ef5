/*
 * Lays out one ShopMaterialItemUI for each material, grouped by rarity into rows, and keeps them
 * in a list for OnUpdate refreshes. The rows are placed in world space starting from the
 * template's position and are built once, from Init.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MaterialShopPage
{
    /// <summary>
    /// Gaps are in world units: between rarity rows, between columns, and the drop applied after a
    /// full normal row.
    /// </summary>
    public float m_matYGap = 1f;
    public float m_matXGap = 1f;
    public float m_matSpaceGap = 2f;


    List<ShopMaterialItemUI> m_materialItemUIList = new List<ShopMaterialItemUI>();

    void UpdateMaterialItemUI()
    {
        for (int i = 0; i < m_materialItemUIList.Count; i++)
        {
            m_materialItemUIList[i].OnUpdate();
        }
    }

    /// <summary>
    /// Each rarity gets its own row, with epic at the template's y, rare one m_matYGap lower and
    /// normal lower again. With the template at (0,0) and gaps of 1, epic item i goes to (i,0),
    /// rare item i to (i,-1) and normal items to (j,-2). z is copied from the template.
    /// </summary>
    void PopulateMaterialItemUI()
    {
        List<MaterialData> epicMaterialDataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic);
        float currY = m_shopMaterialItemUISample.transform.position.y;

        for (int i = 0; i < epicMaterialDataList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(m_shopMaterialItemUISample, m_container);
            Vector3 itemPos = m_shopMaterialItemUISample.transform.position;
            itemPos.x = m_shopMaterialItemUISample.transform.position.x + (m_matXGap * i);
            itemPos.y = currY;
            go.transform.position = itemPos;

            ShopMaterialItemUI shopMatUI = go.GetComponent<ShopMaterialItemUI>();
            shopMatUI.Init(epicMaterialDataList[i]);

            m_materialItemUIList.Add(shopMatUI);
        }

        // The row drops even when the epic list is empty, so the rare row keeps its slot.
        currY -= m_matYGap;

        List<MaterialData> rareMaterialDataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);
        for (int i = 0; i < rareMaterialDataList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(m_shopMaterialItemUISample, m_container);
            Vector3 itemPos = m_shopMaterialItemUISample.transform.position;
            itemPos.x = m_shopMaterialItemUISample.transform.position.x + (m_matXGap * i);
            itemPos.y = currY;
            go.transform.position = itemPos;

            ShopMaterialItemUI shopMatUI = go.GetComponent<ShopMaterialItemUI>();
            shopMatUI.Init(rareMaterialDataList[i]);
            m_materialItemUIList.Add(shopMatUI);
        }

        currY -= m_matYGap;

        List<MaterialData> normalMaterialDataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);
        // j is the column inside the normal row. It resets and lowers currY by m_matSpaceGap when
        // it reaches the list's count, which happens on the last normal item.
        int j = 0;
        for (int i = 0; i < normalMaterialDataList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(m_shopMaterialItemUISample, m_container);
            Vector3 itemPos = m_shopMaterialItemUISample.transform.position;
            itemPos.x = m_shopMaterialItemUISample.transform.position.x + (m_matXGap * j);
            itemPos.y = currY;
            go.transform.position = itemPos;

            ShopMaterialItemUI shopMatUI = go.GetComponent<ShopMaterialItemUI>();
            shopMatUI.Init(normalMaterialDataList[i]);
            m_materialItemUIList.Add(shopMatUI);

            j++;
            if (j == normalMaterialDataList.Count)
            {
                j = 0;
                currY -= m_matSpaceGap;
            }
        }

    }

}
