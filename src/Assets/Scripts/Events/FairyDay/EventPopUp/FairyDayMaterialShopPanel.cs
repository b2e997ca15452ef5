/*
 * Builds the material shop once, at Init, by cloning a sample item for each material. Epic, Rare
 * and Normal materials each get their own row, and each item is priced from the mission's token
 * price for its rarity. Tapping an item opens a stacked detail pop-up with that material and
 * price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FairyDayMaterialShopPanel : MonoBehaviour
{
    [Header("General")]
    public Transform m_container;

    [Header("Material Group")]
    public EventMaterialItemUI m_shopMaterialItemUISample;

    private EvtFairyDayCollectWand m_eventMission;

    /// <summary>
    /// World-space spacing: m_matYGap is the step between rarity rows and m_matXGap the step
    /// between items in a row.
    /// </summary>
    public float m_matYGap = 1;
    public float m_matXGap = 1;
    public float m_matSpaceGap = 2;

    private List<EventMaterialItemUI> m_materialItemUIList = new List<EventMaterialItemUI>();

    public void Init(EvtFairyDayCollectWand evt)
    {
        m_eventMission = evt;

        // The sample is hidden only after cloning, so the clones start active.
        gameObject.SetActive(true);

        PopulateMaterialItemUI();

        m_shopMaterialItemUISample.gameObject.SetActive(false);
    }

    public void UpdateMaterialItemUI()
    {
        for (int i = 0; i < m_materialItemUIList.Count; i++)
        {
        }
    }

    private void PopulateMaterialItemUI()
    {
        List<MaterialData> epicMat = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic);
        // Rows start at the sample's Y and step down by m_matYGap. Example: with sample Y 2 and
        // gap 1, Epic sits at 2, Rare at 1 and Normal at 0.
        float currY = m_shopMaterialItemUISample.transform.position.y;
        for (int i = 0; i < epicMat.Count; i++)
        {
            CreateMaterialItemUI(epicMat[i], m_eventMission.EpicMaterialTokenPrice, currY, i);
        }

        currY -= m_matYGap;
        List<MaterialData> rareMat = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);
        for (int i = 0; i < rareMat.Count; i++)
        {
            CreateMaterialItemUI(rareMat[i], m_eventMission.RareMaterialTokenPrice, currY, i);
        }

        currY -= m_matYGap;
        List<MaterialData> normalMat = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);
        int k = 0;
        for (int i = 0; i < normalMat.Count; i++)
        {
            CreateMaterialItemUI(normalMat[i], m_eventMission.NormalMaterialTokenPrice, currY, i);
            k++;
            if (k == normalMat.Count)
            {
                k = 0;
                currY -= m_matSpaceGap;
            }
        }
    }

    /// <summary>
    /// Places the clone at the sample's world X plus i times m_matXGap and at the given row Y,
    /// keeping the sample's Z. Example: i = 3 with a gap of 1 puts it 3 units right of the sample.
    /// </summary>
    private void CreateMaterialItemUI(MaterialData material, int price, float currY, int i)
    {
        EventMaterialItemUI matItem = Instantiate(m_shopMaterialItemUISample, m_container);
        var tranform = m_shopMaterialItemUISample.transform.position;
        tranform.x = m_shopMaterialItemUISample.transform.position.x + (m_matXGap * i);
        tranform.y = currY;
        matItem.transform.position = tranform;

        // The bought record carries the material and price back to OnClickMaterialItemUI when the
        // item is tapped.
        EventMaterialBought bought = new EventMaterialBought();
        bought.m_matData = material;
        bought.m_price = price;
        matItem.Init(bought, price, OnClickMaterialItemUI);

        m_materialItemUIList.Add(matItem);
    }

    private void OnClickMaterialItemUI(EventMaterialBought material)
    {
        ManagerBase<StageManagerUI>.Instance.DisplayFairyDayMaterialShopDetailPopUp(material.m_matData, material.m_price, StageManagerUI.POP_STYLE.Stack);
    }
}
