/*
 * Builds the chest tab of the shop: a daily chest entry plus one cloned entry per regular chest,
 * with a dim lock shown until the first chest is unlocked in the tutorial. The remaining
 * coroutines are tutorial steps that lift the daily entry to a highlight position, wait for input
 * or time, and then put it back. HintAtFreeChest disables the claim button's collider and only
 * GiveFreeKeys enables it again, so running the first without the second leaves the daily claim
 * button untappable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestShopUI : MonoBehaviour
{
    public GameObject m_chestShopItemUISample;
    public Transform m_chestContainer;
    public DimLockUI m_dimLock;
    public ChestDailyShopItemUI m_chestDailyShopItem;

    /// <summary>
    /// Every cloned entry created by PopulateChestShopItem, in creation order.
    /// </summary>
    List<ChestShopItemUI> m_chestShopItemUI = new List<ChestShopItemUI>();

    public void Init()
    {
        // The dim lock stays visible while the tutorial flag for unlocking the first chest is
        // false.
        m_dimLock.SetActive(!ManagerBase<TutorialManager>.Instance.m_unlockFirstChest);
        m_dimLock.SetStage(20);
        PopulateChestShopItem();
    }

    private void PopulateChestShopItem()
    {
        m_chestDailyShopItem.Init(ManagerBase<ShopManager>.Instance.m_chestDailyShopItem);

        // The sample is active while cloning so each copy starts active, then hidden again so only
        // the clones show.
        m_chestShopItemUISample.SetActive(true);
        List<ChestShopItem> chestItems = ManagerBase<ShopManager>.Instance.m_chestItems;
        // Skipped seasonal chests still advance i, so their slot stays empty: the chest at index 2
        // sits 3 × 1.84 units right of the sample even when index 1 was skipped.
        for (int i = 0; i < chestItems.Count; i++)
        {
            // easter chest not active here
            if (chestItems[i].shortKey == "easterchest")
                continue;

            // halloween chest not active here
            if (chestItems[i].shortKey == "halloweenmagicalchest")
                continue;

            GameObject chestShopItem = (GameObject)Instantiate(m_chestShopItemUISample);
            // Clones are parented to the container, but placed in world space relative to the
            // sample.
            chestShopItem.transform.parent = m_chestContainer.transform;
            chestShopItem.transform.position = m_chestShopItemUISample.transform.position + (Vector3.right * 1.84f * (i+1));

            ChestShopItemUI itemUI = chestShopItem.GetComponent<ChestShopItemUI>();
            itemUI.Init(chestItems[i]);
            m_chestShopItemUI.Add(itemUI);
        }
        m_chestShopItemUISample.SetActive(false);
    }

    public void UpdateShopItems()
    {
        // Only the daily entry is refreshed; regular chest entries keep the state set in Init.
        m_chestDailyShopItem.UpdateButtonState(ManagerBase<ShopManager>.Instance.m_chestDailyShopItem);
    }

    //Click to request a reward.
    public IEnumerator HintAtFreeChestButton()
    {
        // Tutorial step: the daily entry is lifted to a highlight position while the pointer
        // targets its claim button; after a click on that button the entry returns and the pointer
        // is hidden.
        ChestDailyShopItemUI chestShopItem = m_chestDailyShopItem;
        ButtonBase button = chestShopItem.m_claimButton;
        Vector3 oldPos = chestShopItem.transform.position;
        chestShopItem.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);

        TutorialPointer pointer = null;
        pointer = ManagerBase<TutorialManager>.Instance.GetPointer(); ;
        pointer.Point(button.transform.position);

        yield return new WaitForClick(button.m_tk2dUIItem);

        chestShopItem.transform.position = oldPos;
        pointer.Deactivate();
    }

    //Wait for a reward window to disappear.
    public IEnumerator HintAtFreeChest()
    {
        ChestDailyShopItemUI chestShopItem = m_chestDailyShopItem;
        Vector3 oldPos = chestShopItem.transform.position;
        chestShopItem.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        // The collider is turned off so tapping the claim button does nothing during this hint;
        // GiveFreeKeys turns it back on.
        chestShopItem.m_claimButton.m_boxCollider.enabled = false;

        // The entry stays highlighted for at least 2 seconds, then until the tutorial popup is
        // tapped.
        yield return new WaitForSeconds(2);
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        chestShopItem.transform.position = oldPos;
    }

    public IEnumerator GiveFreeKeys()
    {
        ChestDailyShopItemUI chestShopItem = m_chestDailyShopItem;
        Vector3 oldPos = chestShopItem.transform.position;
        chestShopItem.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);

        Transform targetTrans = chestShopItem.m_claimButton.transform;
        // Ten 0.1-second waits keep the entry highlighted for about one second before the claim
        // button becomes tappable again.
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.1f);
        }

        chestShopItem.m_claimButton.m_boxCollider.enabled = true;

        chestShopItem.transform.position = oldPos;
    }
}
