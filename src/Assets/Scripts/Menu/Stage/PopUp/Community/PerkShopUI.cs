/*
 * Builds one perk shop row per perk item from a hidden template and covers the shop with a dim
 * lock until the perk feature opens. Init checks the lock state, listens for player progress while
 * locked, and then fills the container. UpdatePerkItems asks every row made by Init to refresh its
 * content.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerkShopUI : MonoBehaviour
{
    public GameObject m_perkShopItemUISample = null;
    public Transform m_perkContainer = null;
    public DimLockUI m_dimLock = null;

    public List<PerkShopItemUI> m_perkShopItemUIList = new List<PerkShopItemUI>();

    public void Init()
    {
        // The lock is removed later by UnlockOnProgress, which waits for stage 5, the same stage
        // passed to SetStage below.
        bool _isLock = !AbilityManager.Instance.IsPerkUnlock;
        m_dimLock.SetActive(_isLock);
        if (_isLock)
        {
            // Each call to Init while locked adds another handler, and each call fills the
            // container with a full new set of rows.
            PlayerManager.Instance.m_isProgress += UnlockOnProgress;
            m_dimLock.SetStage(5);
        }

        PopulatePerkShopItem();
    }

    private void UnlockOnProgress()
    {
        if(PlayerManager.Instance.Stage >= 5)
        {
            m_dimLock.SetActive(false);
            // Unsubscribing once the stage is reached means later progress events no longer reach
            // this panel.
            PlayerManager.Instance.m_isProgress -= UnlockOnProgress;
        }
    }

    private void PopulatePerkShopItem()
    {
        // The template is turned on so its clones start active, and it is hidden again after the
        // loop.
        m_perkShopItemUISample.SetActive(true);
        List<PerkItem> perkItems = AbilityManager.Instance.m_perkItems;
        for (int i = 0; i < perkItems.Count; i++)
        {
            GameObject temp = Instantiate(m_perkShopItemUISample);

            temp.transform.parent = m_perkContainer;
            // Rows are spaced 1.84 units apart along x from the template, so row 2 sits 3.68 units
            // to its right.
            temp.transform.position = m_perkShopItemUISample.transform.position + (Vector3.right) * 1.84f * i;
            PerkShopItemUI shopItemUI = temp.GetComponent<PerkShopItemUI>();
            shopItemUI.Init(perkItems[i]);
            m_perkShopItemUIList.Add(shopItemUI);
        }
        m_perkShopItemUISample.SetActive(false);
    }

    public void UpdatePerkItems()
    {
        for (int i = 0; i < m_perkShopItemUIList.Count; i++)
        {
            m_perkShopItemUIList[i].UpdatePerkContent();
        }
    }
}
