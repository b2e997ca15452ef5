/*
 * Drives the staff tab of the menu. It builds one StaffItemUI per owned staff in a scroll grid,
 * shows the equipped staff's icon and damage text, and keeps the menu's staff reminder badge in
 * step. Init must run first: it subscribes to StaffManager, OrbManager and ShopManager events, so
 * obtaining, equipping or upgrading a staff, obtaining an orb, or buying the staff premium item
 * refreshes item states, main content, the purchase button and the reminder. m_staffItemUIList is
 * the shared state that every handler walks. Its order decides grid positions and which item the
 * tutorial hints point at.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class StaffUI : MonoBehaviour
{
    public enum TAB_TYPE
    {
        STAFF,
        ORB
    }

    /// <summary>
    /// Set by Init. CheckForReminder calls ShowReminder and HideReminder on it, so reminder checks
    /// need Init to have run.
    /// </summary>
    private MenuUI m_menuUI;

    [Header("Orb data sprites")]
    public tk2dSpriteData[] m_baseSpriteData;
    public tk2dSpriteData[] m_frameSpriteData;
    public tk2dSpriteData[] m_orbBgData;
    public tk2dSpriteData[] m_buttonEquipData;
    public tk2dSpriteData[] m_orbItemUIFrameData;

    [Header("General")]
    public tk2dUILayout m_tabLayout;
    public ButtonBase m_orbDetailButton;
    public GameObject m_staffItemUISample;

    public ReminderUIScript m_orbReminder;
    public ButtonBase m_purchaseButton;
    public GameObject m_purchasedGO;
    public GameObject m_defaultBg;
    public GameObject m_purchaseBg;

    [Header("Contents")]
    public GameObject m_staffContent;
    public tk2dUIScrollableArea m_staffScrollArea;

    public tk2dSprite m_staffIcon;
    public tk2dTextMesh m_staffDmgTxt;

    /// <summary>
    /// Item UIs in spawn order: owned staffs first, then newly obtained ones appended.
    /// ArrangeStaffUI lays them out in this order, and the tutorial hints use index 0.
    /// </summary>
    private List<StaffItemUI> m_staffItemUIList = new List<StaffItemUI>();

    public void Init(MenuUI menuUI)
    {
        m_menuUI = menuUI;

        StageManagerUI.AdjustLayout(m_tabLayout);

        // ArrangeStaffUI uses the sample's world position as the grid origin, so the sample must
        // already sit where the first slot belongs.
        PopulateStaff();
        m_orbDetailButton.Init();
        m_purchaseButton.Init();


        ManagerBase<StaffManager>.Instance.m_staffObtained += StaffObtainUpdate;
        ManagerBase<StaffManager>.Instance.m_staffEquip += UpdateOnEquipStaff;
        ManagerBase<StaffManager>.Instance.m_updateStaffUpgrade += UpdateStaffUpgrade;

        ManagerBase<OrbManager>.Instance.m_orbObtained += OrbObtainUpdate;
        ManagerBase<ShopManager>.Instance.OnShopItemPurchased += OnPurchaseIAPOrb;

        // The orb reminder starts inactive. OrbObtainUpdate activates it and OnClickOrbDetail
        // deactivates it.
        m_orbReminder.gameObject.SetActive(false);

        // Hides the template so that only its clones are shown.
        m_staffItemUISample.SetActive(false);

        // These calls come after PopulateStaff because UpdateMainContent and CheckForReminder walk
        // m_staffItemUIList.
        UpdatePurchaseStaffButton();
        UpdateMainContent();
        CheckForReminder();
    }

    public void OnClickOrbDetail()
    {
        // Deactivating before CheckForReminder means the orb reminder no longer counts, so the
        // menu badge hides unless a staff item reminder is still active.
        m_orbReminder.DeactivateReminder();
        ManagerBase<StageManagerUI>.Instance.DisplayOrbDetailUI(StageManagerUI.POP_STYLE.Stack);
        CheckForReminder();
    }

    public void OnClickPurchaseStaff()
    {
        ManagerBase<StageManagerUI>.Instance.DisplaySpiritOfStaffUIPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void UpgradeUnavailable()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY, 0);
    }

    /// <summary>
    /// Only asks StaffManager to equip. The UI refresh is left to the m_staffEquip subscription
    /// made in Init, which calls UpdateOnEquipStaff.
    /// </summary>
    public void EquipStaff(StaffItemUI itemUI)
    {
        ManagerBase<StaffManager>.Instance.Equip(itemUI.m_staff);
    }

    /// <summary>
    /// Finds the item that wraps this exact staff instance and resets its state. If the staff has
    /// no item, nothing changes.
    /// </summary>
    private void UpdateStaffUpgrade(Staff staff)
    {
        for (int i = 0; i < m_staffItemUIList.Count; i++)
        {
            if (m_staffItemUIList[i].m_staff == staff)
            {
                // Max level is checked first, so a max-level staff shows LevelMax even if
                // IsReadyToUpgrade is also true.
                if (staff.IsMaxLevel)
                    m_staffItemUIList[i].SetState(StaffItemUI.STATE.LevelMax);
                else if (staff.IsReadyToUpgrade)
                    m_staffItemUIList[i].SetState(StaffItemUI.STATE.LevelUp);
                else
                    m_staffItemUIList[i].SetState(StaffItemUI.STATE.Progress);
                UpdateMainContent();
                break;
            }
        }
    }

    //OnStaffObtained
    private void StaffObtainUpdate(Staff staff)
    {
        // Stays true when no existing item wraps this staff. A staff that already has an item only
        // gets its state refreshed; a new one gets a freshly spawned item.
        bool statusNotFound = true;
        for (int i = 0; i < m_staffItemUIList.Count; i++)
        {
            if (m_staffItemUIList[i].m_staff == staff)
            {
                if (staff.IsMaxLevel)
                    m_staffItemUIList[i].SetState(StaffItemUI.STATE.LevelMax);
                else if (staff.IsReadyToUpgrade)
                    m_staffItemUIList[i].SetState(StaffItemUI.STATE.LevelUp);
                else
                    m_staffItemUIList[i].SetState(StaffItemUI.STATE.Progress);
                statusNotFound = false;

                // The icon and damage text describe the equipped staff, so they are refreshed only
                // when that staff is the one obtained.
                if (staff == ManagerBase<StaffManager>.Instance.m_currEquipStaff)
                    UpdateMainContent();

                break;
            }
        }

        if (statusNotFound)
            SpawnNewStaff(staff);
    }

    private void OrbObtainUpdate(Orb orb)
    {
        // Reads the equipped staff without a null check, so one must be equipped. Main content
        // refreshes only if the new orb is in that staff's m_orbSlot, but every item refreshes its
        // orb content.
        Staff currEquipStaff = ManagerBase<StaffManager>.Instance.m_currEquipStaff;
        if (currEquipStaff.m_orbSlot.Contains(orb))
            UpdateMainContent();

        for (int i = 0; i < m_staffItemUIList.Count; i++)
            m_staffItemUIList[i].SetOrbContent();

        // Every orb obtained raises the orb reminder, and CheckForReminder then shows the menu
        // badge.
        m_orbReminder.ActivateReminder();
        CheckForReminder();
    }

    //Adding staff item to ScrollArea
    private void PopulateStaff()
    {
        List<Staff> ownedStaffsList = ManagerBase<StaffManager>.Instance.m_ownedStaffsList;
        for (int i = 0; i < ownedStaffsList.Count; i++)
            SpawnItemUI(ownedStaffsList[i], false);

        ArrangeStaffUI();
    }

    /// <summary>
    /// The template is switched on only while it is cloned, so the clone starts active while the
    /// template stays hidden. The clone is not positioned here, so callers follow with
    /// ArrangeStaffUI.
    /// </summary>
    private StaffItemUI SpawnItemUI(Staff staff, bool newStaff)
    {
        m_staffItemUISample.SetActive(true);
        GameObject itemUIObj = Instantiate(m_staffItemUISample);
        // Assigning transform.parent keeps the world transform, so localScale is reset to one
        // afterwards.
        itemUIObj.transform.parent = m_staffContent.transform;
        itemUIObj.transform.localScale = Vector3.one;

        StaffItemUI itemUI = itemUIObj.GetComponent<StaffItemUI>();
        itemUI.Init(staff, this, newStaff);

        m_staffItemUIList.Add(itemUI);
        m_staffItemUISample.SetActive(false);
        return itemUI;
    }

    private void SpawnNewStaff(Staff newStaff)
    {
        SpawnItemUI(newStaff, true);
        CheckForReminder();
        ArrangeStaffUI();
    }

    //Relocated all the stuff inside content
    private void ArrangeStaffUI()
    {
        // Lays the items out in rows of four, 1.57 apart horizontally and 2.4 apart vertically,
        // starting at the template's world position. For example, item 5 lands in row 1, column 1:
        // x = sample.x + 1.57, y = sample.y − 2.4.
        Vector3 pos = Vector3.zero;
        int slotInRow = 0;
        pos = m_staffItemUISample.transform.position;

        for (int i = 0; i < m_staffItemUIList.Count; i++)
        {
            // x is rebuilt from the template on every item, while y carries over and only drops
            // when a row fills.
            pos.x = m_staffItemUISample.transform.position.x + 1.57f * slotInRow;
            m_staffItemUIList[i].transform.position = pos;

            slotInRow++;
            if (slotInRow == 4)
            {
                pos.y -= 2.4f;
                slotInRow = 0;
            }
        }

        // The scroll length is remeasured only when at least one item exists, so it fits the new
        // grid.
        if (m_staffItemUIList.Count > 0)
            m_staffScrollArea.ContentLength = m_staffScrollArea.MeasureContentLength();
    }

    //Equipped Staff
    //Active label will be displayed on frame if equip
    private void UpdateMainContent()
    {
        // Flags exactly the items whose staff is the equipped one. Then it reads the equipped
        // staff's icon without a null check.
        for (int i = 0; i < m_staffItemUIList.Count; i++)
        {
            if (m_staffItemUIList[i].m_staff == ManagerBase<StaffManager>.Instance.m_currEquipStaff)
                m_staffItemUIList[i].IsEquip(true);
            else
                m_staffItemUIList[i].IsEquip(false);
        }

        Staff currStaff = ManagerBase<StaffManager>.Instance.m_currEquipStaff;
        m_staffIcon.SetSprite(currStaff.m_data.m_icon.SpriteName);
        m_staffDmgTxt.text = ManagerBase<StaffManager>.Instance.TotalDamageMutliplierFormatTxt;
    }

    public void UpdatePurchaseStaffButton()
    {
        // When PurchasePremiumOrbSlot is true, the purchased marker and default background show
        // and the purchase button hides; when it is false, the reverse applies.
        bool isPremiumSlotFree = ManagerBase<StaffManager>.Instance.PurchasePremiumOrbSlot;
        bool premiumSlotTutorialCondition = ManagerBase<TutorialManager>.Instance.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial;
        

        // Until the tutorial reaches EndOfPrefixTutorial, all purchase UI stays hidden behind the
        // default background, whatever has been purchased.
        if (!premiumSlotTutorialCondition)
        {
            m_purchaseButton.gameObject.SetActive(false);
            m_purchasedGO.SetActive(false);

            m_defaultBg.SetActive(true);
            m_purchaseBg.SetActive(false);
        }
        else
        {
            m_purchaseButton.gameObject.SetActive(!isPremiumSlotFree);
            m_purchasedGO.SetActive(isPremiumSlotFree);

            m_defaultBg.SetActive(isPremiumSlotFree);
            m_purchaseBg.SetActive(!isPremiumSlotFree);
        }
    }

    public void UpdateOnEquipStaff(Staff staff)
    {
        UpdateMainContent();
    }

    public void OnClickMainUpgrade()
    {
        // A staff at max level or not ready to upgrade gets the can't-buy sound and nothing else.
        if (ManagerBase<StaffManager>.Instance.m_currEquipStaff.IsMaxLevel || !ManagerBase<StaffManager>.Instance.m_currEquipStaff.IsReadyToUpgrade)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY, 0);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1, 0);
        ManagerBase<StaffManager>.Instance.UpgradeStaff();
        // Refreshes immediately instead of waiting for m_updateStaffUpgrade.
        UpdateMainContent();
    }

    public void DisplayStaffDetail()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayStaffDetailUI(ManagerBase<StaffManager>.Instance.m_currEquipStaff, StageManagerUI.POP_STYLE.Stack);
    }

    /// <summary>
    /// The orb reminder takes precedence. Otherwise the first staff item with an active reminder
    /// shows the badge. If neither applies, the badge is hidden.
    /// </summary>
    public void CheckForReminder()
    {
        bool toShowReminder = false;

        //Orb check
        if (m_orbReminder.state == ReminderUIScript.ReminderState.ACTIVE)
        {
            m_menuUI.ShowReminder(MENU_TYPE.Staff);
            toShowReminder = true;
        }
        else
        {
            //Staff check
            for (int i = 0; i < m_staffItemUIList.Count; i++)
            {
                if (m_staffItemUIList[i].m_reminder.state == ReminderUIScript.ReminderState.ACTIVE)
                {
                    m_menuUI.ShowReminder(MENU_TYPE.Staff);
                    toShowReminder = true;
                    break;
                }
            }

        }

        if (!toShowReminder)
            m_menuUI.HideReminder(MENU_TYPE.Staff);
    }

    private void OnPurchaseIAPOrb(ShopItem item)
    {
        // Reacts only to premium items of type SpiritOfTheStaff. Any other purchase returns before
        // touching the UI.
        if (item.itemType != ShopItem.ItemType.PremiumItem)
            return;
        // The itemType check above is what allows this cast to be used without a null check.
        PremiumShopItem tempItem = item as PremiumShopItem;
        if (tempItem.m_premiumType != PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff)
            return;

        for (int i = 0; i < m_staffItemUIList.Count; i++)
        {
            // Every item shows the buff icon, then the purchase button switches to its purchased
            // look.
            m_staffItemUIList[i].SetIAPBuffIcon();
        }

        UpdatePurchaseStaffButton();
    }

    /// <summary>
    /// Moves the orb detail button to the tutorial highlight position and points the finger there.
    /// It waits for a click on that button, then restores the old position. Run it through
    /// StartCoroutine.
    /// </summary>
    public IEnumerator HintToTheLightStone()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        //light stone
        ButtonBase button = m_orbDetailButton;
        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(button.transform.position, true, TutorialPointer.SPRITE_TYPE.Finger, true);
        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;

        pointer.Deactivate();
    }

    public IEnumerator HintToLightStoneTab()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        // Waits one frame, then removes the pointer. No highlighting is done.
        yield return null;

        pointer.Deactivate();
    }

    public IEnumerator HintToStaff()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        // Needs at least one staff item. The arrow marks the first staff, but the wait ends on a
        // click of the tutorial popup, not the staff.
        pointer.Point(m_staffItemUIList[0].m_staffIcon.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow, true);
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();
    }

    public IEnumerator HintToLevelUpButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        //staff level up button
        ButtonBase button = m_staffItemUIList[0].m_levelUpButton;
        // The pointer is aimed before the button moves, so the finger marks the button's original
        // position rather than the highlight position.
        pointer.Point(button.transform.position, true, TutorialPointer.SPRITE_TYPE.Finger, true);
        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);

        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;

        pointer.Deactivate();
    }

    public IEnumerator HintToStaffTab()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        // Waits one frame, then removes the pointer, as HintToLightStoneTab does.
        yield return null;

        pointer.Deactivate();
    }

    public IEnumerator HighlightCompatibleLightStone()
    {
        Staff equipStaff = ManagerBase<StaffManager>.Instance.m_currEquipStaff;
        OrbItemUI orbItemUI = null;


        ButtonBase button = orbItemUI.m_equipButton;
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        pointer.Point(button.transform.position, false, true);
        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        yield return new WaitForClick(button.m_tk2dUIItem);

        button.transform.position = oldPos;

        pointer.Deactivate();
    }

}
