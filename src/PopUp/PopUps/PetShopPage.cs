/*
 * Builds a two-column grid of shop pet items by cloning a sample object once for each skin in the
 * pet manager's list, leaving out pet id 1. It also shows a count of owned and available skins.
 * Init has to run once before Open: it turns the page on while it builds, then hides it again.
 * Open refreshes every built item and the count.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetShopPage : MonoBehaviour, IGuildShop
{
    public GameObject m_shopPetItemUISample;
    public tk2dUIScrollableArea m_scrollableArea;
    public Transform m_petContainer;
    public tk2dTextMesh m_totalSkinTxt;
    public float m_xGap = 1f;
    public float m_yGap = 1f;

    private List<ShopPetItemUI> m_shopPetItemUIList = new List<ShopPetItemUI>();
    private bool m_isGemObtainTxtAnimating;
    private bool m_isLightSeedObtainTxtAnimating;

    public void Init()
    {
        gameObject.SetActive(true);

        PopulateUIItem();
        PopulateInfo();

        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        for (int i = 0; i < m_shopPetItemUIList.Count; ++i)
        {
            m_shopPetItemUIList[i].UpdateInfo();
        }
        PopulateInfo();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void PopulateUIItem()
    {
        List<PetSkinSlot> listSlot = ManagerBase<PetManager>.Instance.m_allSkinList;

        int xCounter = 0; int yCounter = 0;
        // Clones copy the sample's active state, so the sample is turned on while cloning and
        // turned off again afterwards.
        m_shopPetItemUISample.SetActive(true);
        for (int i = 0; i < listSlot.Count; ++i)
        {
            PetSkinSlot petSKinSlot = listSlot[i];
            if (petSKinSlot.m_petData.m_id == 1) continue;

            // Wraps after two columns: the first two shown items go in row 0, and the third gets
            // xCounter 0 and yCounter 1.
            if (xCounter == 2) { xCounter = 0; ++yCounter; }

            GameObject newGO = GameObject.Instantiate(m_shopPetItemUISample, m_petContainer);
            // Positions are world offsets from the sample, moving right by m_xGap for each column
            // and down by m_yGap for each row.
            newGO.transform.position = m_shopPetItemUISample.transform.position + Vector3.right * m_xGap * xCounter;
            newGO.transform.position += Vector3.down * m_yGap * yCounter;
            ShopPetItemUI shopPetItemUI = newGO.GetComponent<ShopPetItemUI>();
            shopPetItemUI.Init(petSKinSlot);
            m_shopPetItemUIList.Add(shopPetItemUI);
            ++xCounter;
        }
        m_shopPetItemUISample.SetActive(false);

        // The scroll length is measured only when at least one item was built.
        if (m_shopPetItemUIList.Count > 0)
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
    }

    public void PopulateInfo()
    {
        // Subtracts one from both owned and available, matching the single skin id the grid leaves
        // out.
        m_totalSkinTxt.text = string.Format(Language.Get("shop_totalowned_skin", "Guild"), ManagerBase<PetManager>.Instance.SkinOwned - 1, ManagerBase<PetManager>.Instance.SkinAvailable - 1);
    }
}
