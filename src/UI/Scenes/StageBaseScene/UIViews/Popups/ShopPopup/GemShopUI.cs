/*
 * Fills the gem shop: the daily offer is set from ShopManager, then each gem item gets a row
 * cloned from a hidden template and stacked downward, and the scroll content length then sets the
 * background height. RefreshPanel redraws the rows already spawned and the daily offer without
 * rebuilding them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemShopUI : MonoBehaviour
{
    public ShopUI m_shopUI;
    public Transform m_contentContainer;
    public tk2dUIScrollableArea m_scrollableArea;
    public GameObject m_gemShopItemUISample;

    public GemDailyShopItemUI m_gemDailyShopItemUI;

    public tk2dSlicedSprite m_bgSprite;
    public float m_maxBgSize = 962f;

    private List<GemShopItemUI> m_gemShopItemUIList = new List<GemShopItemUI>();

    public void Init()
    {
        PopulateGemShopItem();
    }

    public void PopulateGemShopItem()
    {
        m_gemDailyShopItemUI.Init(ShopManager.Instance.m_gemDailyShopItem);

        List<GemShopItem> itemList = ShopManager.Instance.m_gemItems;
        for (int i = 0; i < itemList.Count; i++) {
            SpawnItemUI(itemList[i]);
        }
        Arrange();
    }

    private void SpawnItemUI(GemShopItem item)
    {
        // Activating the template only around Instantiate makes the clone start active while the
        // template itself stays hidden.
        m_gemShopItemUISample.SetActive(true);
        GameObject itemObj = Instantiate(m_gemShopItemUISample);
        itemObj.transform.parent = m_contentContainer.transform;
        itemObj.transform.position = m_gemShopItemUISample.transform.position;
        GemShopItemUI gemItemUI = itemObj.GetComponent<GemShopItemUI>();
        gemItemUI.Init(item, false);
        m_gemShopItemUIList.Add(gemItemUI);
        m_gemShopItemUISample.SetActive(false);
    }

    private void Arrange()
    {
        for (int i = 0; i < m_gemShopItemUIList.Count; i++) {
            // Rows sit 1.22 units apart below the template's position, so the third row (i = 2)
            // lands 2.44 units down.
            m_gemShopItemUIList[i].transform.position = m_gemShopItemUISample.transform.position + Vector3.down * 1.22f * i;
        }

        if (m_gemShopItemUIList.Count > 1) {
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }

        // Content length is scaled by 100 plus 20 and capped at m_maxBgSize: a length of 5 gives
        // 520, while a length of 10 gives 1020, which is capped to 962.
        float height = m_scrollableArea.ContentLength * 100 + 20;
        if (height > m_maxBgSize) {
            height = m_maxBgSize;
        }

        m_bgSprite.SetDimensionY(height);
    }

    public void RefreshPanel()
    {
        for (int i = 0; i < m_gemShopItemUIList.Count; i++) {
            m_gemShopItemUIList[i].RefreshItemPanel();
        }
        m_gemDailyShopItemUI.UpdateButtonContent();
    }
}
