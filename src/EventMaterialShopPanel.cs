/*
 * Builds a grid of material shop entries by cloning a sample entry, four per row, and later
 * refreshes every entry with new per-rarity maximums. Init makes the panel visible and creates the
 * clones starting from the sample's position. It then hides the sample so only the clones show.
 * The created entries are kept so UpdateMaterialItemUI can reach them.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventMaterialShopPanel : MonoBehaviour {

    [Header("General")]
    public Transform m_container;

    [Header("Material Group")]
    public EventMaterialItemUI m_shopMaterialItemUISample;
    public float m_matYGap = 1;
    public float m_matXGap = 1.0f;
    public float m_matSpaceGap = 2;

    private List<EventMaterialItemUI> m_materialItemUIList = new List<EventMaterialItemUI>();

    public void Init(List<EventMaterialBought> eventMaterials, Callback<EventMaterialBought> buyCallback)
    {
        gameObject.SetActive(true);
        PopulateMaterialItemUI(eventMaterials, buyCallback);
        m_shopMaterialItemUISample.gameObject.SetActive(false);
    }

    public void UpdateMaterialItemUI(int maxEpic, int maxRare, int maxNormal)
    {
        for (int i = 0; i < m_materialItemUIList.Count; i++)
        {
            m_materialItemUIList[i].UpdateItem(maxEpic, maxRare, maxNormal);
        }
    }

    private void PopulateMaterialItemUI(List<EventMaterialBought> eventMaterials, Callback<EventMaterialBought> buyCallback)
    {
        float yPos = m_shopMaterialItemUISample.transform.position.y;
        int count = 0;
        for (int i = 0; i < eventMaterials.Count; i++)
        {
            // The price is truncated to an int.
            CreateMaterialItemUI(eventMaterials[i], (int) eventMaterials[i].m_price, yPos, count, buyCallback);
            count++;
            // After four entries the column resets and the row moves down by m_matYGap, so the
            // fifth entry sits in column 0, one gap below the first.
            if (count >= 4)
            {
                count = 0;
                yPos -= m_matYGap;
            }
        }
    }

    private void CreateMaterialItemUI(EventMaterialBought material, int price, float currY, int i, Callback<EventMaterialBought> buyCallback)
    {
        EventMaterialItemUI materialItemUI = Instantiate(m_shopMaterialItemUISample, m_container);
        Vector3 itemUIPos = m_shopMaterialItemUISample.transform.position;
        // Columns step right from the sample's x by m_matXGap times the column index; z stays the
        // sample's.
        itemUIPos.x = m_shopMaterialItemUISample.transform.position.x + m_matXGap * i;
        itemUIPos.y = currY;
        materialItemUI.transform.position = itemUIPos;
        materialItemUI.Init(material, price, buyCallback);

        m_materialItemUIList.Add(materialItemUI);
    }
}
