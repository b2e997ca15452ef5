/*
 * A wardrobe popup with body, head and pet tabs. Init builds one shared grid of dress slots and
 * one pet slot per pet skin; each grid reuses its sample object as slot 0 and clones the rest.
 * SetTab is the single refresh path: it records the tab, clears that tab's reminder, toggles the
 * tab visuals, updates the player spine, and redraws both grids, hiding the one not in use.
 * Clicking an owned dress equips it and saves, or, if the dress is already equipped, opens its
 * details.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class AvatarUI : PopUpBase
{
    public enum TAB_TYPE
    {
        Body,
        Head,
        Pet,
    }

    public Color m_equipColor;
    public Color m_equipColorBg;
    public Color m_equipColorForeBg;
    public Color m_unequipColor;
    public Color m_unequipColorBg;
    public Color m_unequipColorForeBg;

    public SkeletonAnimation m_playerSpine;
    public AvatarTabUI m_bodyGearTab;
    public AvatarTabUI m_headGearTab;
    public AvatarTabUI m_petTab;
    public ReminderUIScript m_bodyGearReminder;
    public ReminderUIScript m_headGearReminder;
    public ReminderUIScript m_petReminder;

    public GameObject m_avatarItemSample;
    public GameObject m_petItemSample;
    public int m_column = 3;
    public float m_xGap = 1f;
    public float m_yGap = 1f;

    private List<AvatarItemBase> m_avatarItemList = new List<AvatarItemBase>();
    private List<PetAvatarItemUI> m_petItemList = new List<PetAvatarItemUI>();
    private List<Dress> m_currDressList;
    private TAB_TYPE m_currTab = TAB_TYPE.Body;

    public override void Init()
    {
        m_bodyGearTab.Init();
        m_headGearTab.Init();
        m_petTab.Init();

        AvatarManager avatarManager = ManagerBase<AvatarManager>.Instance;
        // Body and head share the same slots, so the grid needs as many slots as the longer list.
        // For example, 12 body and 8 head dresses give 12 slots, 4 of which are hidden on the head
        // tab.
        int dressCount = Mathf.Max(avatarManager.m_allBodyDress.Count, avatarManager.m_allHeadDress.Count);
        for (int i = 0; i < dressCount; i++)
        {
            // A per-iteration copy, because the for loop shares i across iterations, so every
            // closure would otherwise see its final value.
            int index = i;
            AvatarItemBase itemUI = SpawnItem(m_avatarItemSample, i).GetComponent<AvatarItemBase>();
            itemUI.Init(this);
            // The index is resolved against m_currDressList when the click happens, so the same
            // slot means a body dress or a head dress depending on the current tab.
            itemUI.GetComponent<tk2dUIItem>().OnClick += delegate { OnClickDressItem(index); };
            m_avatarItemList.Add(itemUI);
        }

        for (int i = 0; i < ManagerBase<PetManager>.Instance.m_allSkinList.Count; i++)
        {
            PetAvatarItemUI itemUI = SpawnItem(m_petItemSample, i).GetComponent<PetAvatarItemUI>();
            itemUI.Init(this);
            m_petItemList.Add(itemUI);
        }

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Marks each tab that holds a new item. SetTab below then clears only the mark of the tab
        // being shown.
        if (ManagerBase<AvatarManager>.Instance.m_ownedBodyDress.Exists(x => x.m_isNew))
        {
            ActivateTabReminder(TAB_TYPE.Body);
        }
        if (ManagerBase<AvatarManager>.Instance.m_ownedHeadDress.Exists(x => x.m_isNew))
        {
            ActivateTabReminder(TAB_TYPE.Head);
        }
        if (ManagerBase<PetManager>.Instance.m_ownedSkinList.Exists(x => x.m_isNew))
        {
            ActivateTabReminder(TAB_TYPE.Pet);
        }

        SetTab(m_currTab);
    }

    public override void Focus()
    {
        SetTab(m_currTab);
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private GameObject SpawnItem(GameObject sample, int index)
    {
        // Slot 0 is the sample itself, so the sample already placed in the scene is the grid's
        // origin and first cell.
        if (index == 0)
        {
            return sample;
        }

        GameObject newItem = Instantiate(sample, sample.transform.parent);
        // Row-major layout. For example, with m_column 3, index 4 sits at column 1 and row 1: one
        // m_xGap right and one m_yGap down from the sample.
        newItem.transform.position = sample.transform.position + (Vector3.right * m_xGap * (index % m_column)) + (Vector3.down * m_yGap * (index / m_column));
        return newItem;
    }

    private ReminderUIScript GetTabReminder(TAB_TYPE type)
    {
        if (type == TAB_TYPE.Body)
        {
            return m_bodyGearReminder;
        }
        else if (type == TAB_TYPE.Head)
        {
            return m_headGearReminder;
        }

        // Every value other than Body and Head, including Pet, maps to the pet reminder.
        return m_petReminder;
    }

    public void ActivateTabReminder(TAB_TYPE type)
    {
        GetTabReminder(type).ActivateReminder();
    }

    private void SetTab(TAB_TYPE type)
    {
        m_currTab = type;
        GetTabReminder(type).DeactivateReminder();

        m_bodyGearTab.Enable(type == TAB_TYPE.Body);
        m_headGearTab.Enable(type == TAB_TYPE.Head);
        m_petTab.Enable(type == TAB_TYPE.Pet);

        // The preview is rebuilt on every tab change and equip, so it follows the current outfit.
        ManagerBase<AvatarManager>.Instance.UpdateSkin(m_playerSpine);
        UpdateDressItems();
        UpdatePetItems();
    }

    private void UpdateDressItems()
    {
        AvatarManager avatarManager = ManagerBase<AvatarManager>.Instance;
        m_currDressList = m_currTab == TAB_TYPE.Head ? avatarManager.m_allHeadDress : avatarManager.m_allBodyDress;

        for (int i = 0; i < m_avatarItemList.Count; i++)
        {
            AvatarItemBase itemUI = m_avatarItemList[i];
            // Dress slots are hidden on the pet tab and for indices past the current list.
            itemUI.gameObject.SetActive(m_currTab != TAB_TYPE.Pet && i < m_currDressList.Count);
            if (!itemUI.gameObject.activeSelf)
            {
                continue;
            }

            Dress dress = m_currDressList[i];
            if (!dress.m_owned)
            {
                itemUI.SetAsEmpty();
                continue;
            }

            itemUI.SetAsOwned();
            itemUI.m_spine.gameObject.SetActive(true);
            itemUI.m_avatarName.gameObject.SetActive(true);
            itemUI.m_avatarName.text = dress.m_dressData.Name;
            itemUI.m_statIconSprite.SetSprite(dress.StatIcon1SpriteName);
            avatarManager.SetSkin(itemUI.m_spine, dress.m_dressData, false);
            itemUI.SetEquip(avatarManager.IsEquip(dress));

            // The new-item mark shows on this refresh only; the flag is cleared straight away, so
            // the next redraw hides it.
            if (dress.m_isNew)
            {
                itemUI.m_reminder.ActivateReminder();
                dress.m_isNew = false;
            }
            else
            {
                itemUI.m_reminder.DeactivateReminder();
            }
        }
    }

    private void UpdatePetItems()
    {
        List<PetSkinSlot> skinList = ManagerBase<PetManager>.Instance.m_allSkinList;

        // Init made one slot per skin, so i indexes skinList directly.
        for (int i = 0; i < m_petItemList.Count; i++)
        {
            PetAvatarItemUI itemUI = m_petItemList[i];
            itemUI.gameObject.SetActive(m_currTab == TAB_TYPE.Pet);
            if (m_currTab != TAB_TYPE.Pet)
            {
                continue;
            }

            if (skinList[i].m_owned)
            {
                itemUI.SetAsOwned(skinList[i]);
                itemUI.SetEquip(ManagerBase<PetManager>.Instance.IsEquip(skinList[i]));
            }
            else
            {
                itemUI.SetAsEmpty();
            }
        }
    }

    private void OnClickDressItem(int index)
    {
        Dress dress = m_currDressList[index];
        // Clicks on unowned slots do nothing.
        if (!dress.m_owned)
        {
            return;
        }

        // Clicking the dress that is already equipped opens its details instead of equipping it
        // again.
        if (ManagerBase<AvatarManager>.Instance.IsEquip(dress))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarDetailUI(dress, AvatarDetailUI.DISPLAY_TYPE.Owned, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PLAYER_LEARNAURA);
        ManagerBase<AvatarManager>.Instance.ChangeDress(dress);
        // A full refresh moves the equip markers and updates the player preview before saving.
        SetTab(m_currTab);
        SaveSystem.SaveGame();
    }

    public void OnClickPetItem(PetAvatarItemUI itemUI)
    {
        // Only the pet grid is redrawn; the player spine and the dress grid are left as they are.
        ManagerBase<PetManager>.Instance.EquipSkin(itemUI.m_slot);
        UpdatePetItems();
        SaveSystem.SaveGame();
    }

    public void OnClickBodyGearTab()
    {
        SetTab(TAB_TYPE.Body);
    }

    public void OnClickHeadGearTab()
    {
        SetTab(TAB_TYPE.Head);
    }

    public void OnClickPetTab()
    {
        SetTab(TAB_TYPE.Pet);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
