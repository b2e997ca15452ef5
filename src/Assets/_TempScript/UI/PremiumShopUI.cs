/*
 * Builds the premium shop list from ShopManager's premium items by cloning a sample row, followed
 * by a restore-purchases row. Init clones the rows once. UpdateShopItems then hides locked rows,
 * refreshes each row's buttons and packs the visible rows, resizing the scroll content and the
 * background to fit.
 */
using UnityEngine;
using System.Collections.Generic;

public class PremiumShopUI : MonoBehaviour
{
    public ShopUI m_shopUI;

    public Transform m_contentContainer;
    public tk2dUIScrollableArea m_scrollableArea;
    public GameObject m_premiumShopItemSample;
    public RestorePurchaseItemUI m_restorePurchaseItem;
    public tk2dSlicedSprite m_bgSprite;

    List<PremiumShopItemUI> m_premiumShopItemList = new List<PremiumShopItemUI>();

    /// <summary>
    /// Cap for the background height computed in RearrangeContent.
    /// </summary>
    public float m_maxBgSize = 962f;

    public void Init()
    {
        m_premiumShopItemSample.SetActive(false);
        PopulatePremiumItems();
    }

    public void UpdateShopItems()
    {
        for (int i = 0; i < m_premiumShopItemList.Count; i++)
        {
            if(m_premiumShopItemList[i].IsLock)
            {
                m_premiumShopItemList[i].SetActive(false);
            }
            else
            {
                m_premiumShopItemList[i].SetActive(true);
            }

            // Button content is refreshed for locked rows too, even though they stay hidden.
            m_premiumShopItemList[i].UpdateButtonContent();
        }

        RearrangeContent();
    }

    void RearrangeContent()
    {
        int shopItemIndex = 0;
        for (int i = 0; i < m_premiumShopItemList.Count; i++)
        {
            if(m_premiumShopItemList[i].IsLock)
            {
                // Locked rows are skipped, so the visible rows close up with no gaps, 1.35 units
                // apart.
                continue;
            }
            m_premiumShopItemList[i].transform.position = m_premiumShopItemSample.transform.position + Vector3.down * 1.35f * shopItemIndex;
            shopItemIndex++;
        }

        m_restorePurchaseItem.transform.position = m_premiumShopItemSample.transform.position + Vector3.down * 1.35f * shopItemIndex;

        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();

        // The height is the content length times 100 plus 20, capped at m_maxBgSize. For example,
        // a length of 5 gives 520, and a length of 10 gives 1020, which is capped to 962.
        float bgYSize = (m_scrollableArea.ContentLength * 100f) + 20f;
        if(bgYSize > m_maxBgSize)
        {
            bgYSize = m_maxBgSize;
        }

        m_bgSprite.SetDimensionY(bgYSize);
    }

    void PopulatePremiumItems()
    {
        List<PremiumShopItem> ps_list = ManagerBase<ShopManager>.Instance.m_premiumItems;

        m_premiumShopItemSample.SetActive(true);

        for (int i = 0; i < ps_list.Count; i++)
        {
            GameObject psi = GameObject.Instantiate(m_premiumShopItemSample);
            psi.transform.parent = m_contentContainer.transform;
            psi.transform.position = m_premiumShopItemSample.transform.position + Vector3.down * 1.35f * i;
            PremiumShopItemUI ui = psi.GetComponent<PremiumShopItemUI>();
            // Background colors cycle through ids 0, 1 and 2 down the list.
            int colorId = i % 3;
            ui.Init(ps_list[i], colorId);
            m_premiumShopItemList.Add(ui);

            // The restore row takes the next slot and color after the last item. With 4 items it
            // sits at slot 4 with color 1. With an empty list this branch never runs, so the
            // restore row is not initialized.
            if(i == ps_list.Count - 1)
            {
                int restoreId = i + 1;
                int restoreColorId = restoreId % 3;
                m_restorePurchaseItem.Init(restoreColorId);
                m_restorePurchaseItem.transform.position = m_premiumShopItemSample.transform.position + Vector3.down * 1.35f * restoreId;
            }
        }

        m_premiumShopItemSample.SetActive(false);
    }
}
