/*
 * Init wires the buttons and subscribes to VendorManager's purchase and per-second events. From
 * then on the vendor list drives the slots: slot i shows vendor item i. A sold-out item gets a
 * disabled sold-out label; any other item shows its price and is enabled only when the displayed
 * gems cover it. RefreshStoreAnimation redraws the slots and, while the page is visible, pops them
 * in one after another. A tap finds its slot by GameObject and opens a staff or orb pop-up stacked
 * over the shop.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

// The vendor's page of the shop: her staff and lightstone offers for gems, restocked when the timer ends or on request
public class VendorShopUI : MonoBehaviour
{
    public DimLockUI m_dimLock;
    public tk2dTextMesh m_refreshTimerTxt;
    public ButtonBase m_refreshButton;

    [Header("Offers, one slot per vendor item")]
    public ShopButton[] m_itemButtons;
    /// <summary>
    /// The icon and name arrays must hold at least as many entries as m_itemButtons, since a shown
    /// slot i indexes all three arrays.
    /// </summary>
    public tk2dSprite[] m_itemIconSprites;
    public tk2dTextMesh[] m_itemNameTxts;

    private bool m_isInit;

    public void Init()
    {
        // The dim lock stays shown until the tutorial's first chest is unlocked.
        m_dimLock.SetActive(!ManagerBase<TutorialManager>.Instance.m_unlockFirstChest);
        m_dimLock.SetStage(20);

        m_refreshButton.Init();
        for (int i = 0; i < m_itemButtons.Length; i++)
        {
            m_itemButtons[i].Init();
        }

        // Each call to Init adds these handlers again, so Init is meant to run once per instance.
        // A second call would make every purchase redraw twice.
        ManagerBase<VendorManager>.Instance.m_vendorPurchase += UpdateShopItems;
        ManagerBase<VendorManager>.Instance.m_updateOnSecond += UpdateRefreshTimer;

        // Until this flag is set, RefreshStoreAnimation does nothing, which keeps it away from
        // buttons that have not been initialized.
        m_isInit = true;
        UpdateShopItems();
    }

    public void UpdateShopItems()
    {
        List<VendorItem> vendorList = ManagerBase<VendorManager>.Instance.m_vendorList;
        for (int i = 0; i < m_itemButtons.Length; i++)
        {
            // Slots beyond the vendor list are hidden. For example, with 6 buttons and 4 items,
            // slots 4 and 5 are hidden and skipped.
            m_itemButtons[i].gameObject.SetActive(i < vendorList.Count);
            if (i >= vendorList.Count)
            {
                continue;
            }

            VendorItem item = vendorList[i];
            m_itemIconSprites[i].SetSprite(item.SpriteIconName);
            m_itemNameTxts[i].text = item.Name;

            if (ManagerBase<VendorManager>.Instance.IsOutofStock(item))
            {
                m_itemButtons[i].SetText(Language.Get("ui_text_soldout", "Game"), false);
                m_itemButtons[i].EnableButton(false);
            }
            else
            {
                m_itemButtons[i].SetText(item.m_price.ToString());
                // For example, 120 displayed gems against a price of 150 leaves the button
                // disabled. The check is repeated whenever UpdateShopItems runs again.
                m_itemButtons[i].EnableButton(ManagerBase<PlayerManager>.Instance.m_displayGem >= item.m_price);
            }
        }

        // The timer is also redrawn every second through m_updateOnSecond.
        UpdateRefreshTimer();
    }

    public void ResetScale()
    {
        for (int i = 0; i < m_itemButtons.Length; i++)
        {
            // Running scale tweens are killed first, or a pop-in tween would keep scaling after
            // the reset.
            m_itemButtons[i].transform.DOKill();
            m_itemButtons[i].transform.localScale = Vector3.one;
        }
    }

    // The vendor restocked: show the new offers popping in
    public void RefreshStoreAnimation()
    {
        if (!m_isInit)
        {
            return;
        }

        UpdateShopItems();

        // The list is still redrawn while the page is hidden; only the animation needs the page
        // visible.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        for (int i = 0; i < m_itemButtons.Length; i++)
        {
            Transform itemTrans = m_itemButtons[i].transform;
            itemTrans.DOKill();
            itemTrans.localScale = Vector3.zero;
            // Each slot grows from 0 to full size over 0.3 s, starting 0.1 s after the previous
            // slot; for example, slot 3 starts at 0.3 s and finishes at 0.6 s. OutBack overshoots
            // slightly before settling.
            itemTrans.DOScale(Vector3.one, 0.3f).SetDelay(0.1f * i).SetEase(Ease.OutBack);
        }
    }

    private void UpdateRefreshTimer()
    {
        m_refreshTimerTxt.text = ManagerBase<VendorManager>.Instance.m_refreshVendorCooldown.DisplayHourType();
    }

    #region Callback
    public void OnClickItem(tk2dUIItem uiItem)
    {
        List<VendorItem> vendorList = ManagerBase<VendorManager>.Instance.m_vendorList;
        // The tap is matched by GameObject, so each tk2dUIItem must sit on its button's own
        // object.
        int index = System.Array.FindIndex(m_itemButtons, button => button.gameObject == uiItem.gameObject);
        // Taps that match no slot, or a slot with no vendor item, are ignored.
        if (index < 0 || index >= vendorList.Count)
        {
            return;
        }

        VendorItem item = vendorList[index];
        if (ManagerBase<VendorManager>.Instance.IsOutofStock(item))
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        // Any item that is not a VendorItemStaff goes to the orb pop-up.
        if (item is VendorItemStaff)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayStaffPopUp(item as VendorItemStaff, StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayOrbPopUp(item as VendorItemOrb, StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void OnClickRefresh()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        // Only a prompt pop-up opens here; the restock is not done in this class.
        ManagerBase<StageManagerUI>.Instance.DisplayRefreshPromptPopUp(StageManagerUI.POP_STYLE.Stack);
    }
    #endregion
}
