/*
 * Builds the event's material shop page by cloning a sample item UI for every material, laid out
 * in rows by rarity. Init stores the mission, builds the items and then hides the sample.
 * UpdateMaterialItemUI later toggles each item according to whether the mission still has stock
 * for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvmevanDayMaterialShopPage : MonoBehaviour
{
    [Header("General")]
    public Transform m_container;
    [Header("Material Group")]
    public EvmevanDayMaterialShopItemUI m_shopMaterialItemUISample;
    EvtEvmevanDayCollectToken m_eventMission;

    public float m_matYGap = 1.0f;
    public float m_matXGap = 1.0f;
    public float m_matSpaceGap = 2.0f;

    /// <summary>
    /// Every clone created by CreateMaterialItemUI is kept here for later toggling; Init is the
    /// only builder, and calling it again would add another full set.
    /// </summary>
    private List<EvmevanDayMaterialShopItemUI> m_materialItemUIList = new List<EvmevanDayMaterialShopItemUI>();

    public void Init(EvtEvmevanDayCollectToken evt)
    {
        m_eventMission = evt;

        gameObject.SetActive(true);

        PopulateMaterialItemUI();

        //deregister sample
        m_shopMaterialItemUISample.gameObject.SetActive(false);

    }

    public void UpdateMaterialItemUI()
    {
        for(int i = 0; i<m_materialItemUIList.Count; ++i)
        {
            // Passes true when stock remains for that material and false when it is sold out.
            bool isCollected = m_eventMission.GetRemainingMaterialCount(m_materialItemUIList[i].Data.m_id) > 0;
            m_materialItemUIList[i].ToggleItem(isCollected);
        }
    }

    private void PopulateMaterialItemUI()
    {
        List<MaterialData> epicMatList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic);
        // Rows start at the sample's world y: epic first, then rare, then normal, each one
        // m_matYGap lower than the row before.
        float currY = m_shopMaterialItemUISample.transform.position.y;

        for (int i = 0; i < epicMatList.Count; ++i)
        {
            CreateMaterialItemUI(epicMatList[i], m_eventMission.EpicMaterialTokenPrice, currY, i);
        }

        currY -= m_matYGap;
        List<MaterialData> rareMatList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);

        for (int i = 0; i < rareMatList.Count; ++i)
        {
            CreateMaterialItemUI(rareMatList[i], m_eventMission.RareMaterialTokenPrice, currY, i);
        }

        currY -= m_matYGap;
        List<MaterialData> normalMatList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);

        int materialOnScreen = 0;

        for (int i = 0; i < normalMatList.Count; ++i)
        {
            CreateMaterialItemUI(normalMatList[i], m_eventMission.NormalMaterialTokenPrice, currY, i);

            materialOnScreen += 1;

            if (materialOnScreen == normalMatList.Count)
            {
                materialOnScreen = 0;
                currY -= m_matSpaceGap; //do a space gap
            }
        }

    }

    

    /// <summary>
    /// Places each item in world space at the sample's x plus m_matXGap times its index in the row;
    /// with a gap of 1 and index 3, it lands 3 units right of the sample.
    /// </summary>
    private void CreateMaterialItemUI(MaterialData material, int price, float currY, int i)
    {
        EvmevanDayMaterialShopItemUI matItem = Instantiate(m_shopMaterialItemUISample, m_container);

        Vector3 currPos = m_shopMaterialItemUISample.transform.position;
        currPos.x = m_shopMaterialItemUISample.transform.position.x + m_matXGap * i;
        currPos.y = currY;
        matItem.transform.position = currPos;

        matItem.Init(material, price);

        m_materialItemUIList.Add(matItem);
    }
}
