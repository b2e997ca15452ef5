/*
 * Shows one pet skin slot in the avatar panel, either as an empty cell or as an owned pet with its
 * skin, name, stat icon and level. The owning AvatarUI supplies the equip and unequip colours and
 * receives clicks. Init must run first because SetAsEmpty reads those colours. After SetAsOwned
 * the cell always shows the unequip colours, so the caller applies SetEquip afterwards to mark the
 * equipped pet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetAvatarItemUI : MonoBehaviour
{
    public enum STATE
    {
        Owned,
        Empty
    }

    /// <summary>
    /// Owned shows the pet details; Empty hides them and sets m_slot to null.
    /// </summary>
    public Spine.Unity.SkeletonAnimation m_spine = null;
    public STATE m_itemUIState;
    public GameObject m_statIconGo = null;
    public tk2dSprite m_statIconSprite = null;
    public tk2dTextMesh m_avatarName = null;
    public tk2dTextMesh m_levelTxt = null;
    public tk2dSlicedSprite m_bgSprite = null;
    public tk2dSlicedSprite m_foreBgSprite = null;
    public tk2dSprite m_statIcon = null;
    public ButtonBase m_infoButton = null;
    public ReminderUIScript m_reminder = null;
    public bool m_equip;

    private AvatarUI m_avatarUI;
    public PetSkinSlot m_slot;

    /// <summary>
    /// Keeps the AvatarUI reference before calling SetAsEmpty, which reads its colours, so the cell
    /// starts blank.
    /// </summary>
    public void Init(AvatarUI avatarUI)
    {
        m_avatarUI = avatarUI;
        m_reminder.gameObject.SetActive(false);
        m_infoButton.Init();

        SetAsEmpty();
    }

    public void SetReminderActive(bool flag)
    {
        if (flag)
            m_reminder.ActivateReminder();
        else
            m_reminder.DeactivateReminder();
    }

    /// <summary>
    /// Stores the slot and fills the visuals from it; the equip colours are left to SetEquip.
    /// </summary>
    public void SetAsOwned
        (PetSkinSlot pet)
    {
        m_itemUIState = STATE.Owned;
        m_slot = pet;

        SetOwnedInfo();
    }

    public void SetAsEmpty()
    {
        m_itemUIState = STATE.Empty;
        m_slot = null;

        m_spine.gameObject.SetActive(false);
        m_avatarName.gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
        m_statIconGo.SetActive(false);
        m_infoButton.gameObject.SetActive(false);

        m_avatarName.color = m_avatarUI.m_unequipColor;
        m_bgSprite.color = m_avatarUI.m_unequipColorBg;
        m_foreBgSprite.color = m_avatarUI.m_unequipColorForeBg;

        m_levelTxt.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns the widgets hidden by SetAsEmpty back on and fills them from m_slot, which must be
    /// set.
    /// </summary>
    private void SetOwnedInfo()
    {
        m_spine.gameObject.SetActive(true);
        m_avatarName.gameObject.SetActive(true);
        m_statIconGo.SetActive(true);
        m_infoButton.gameObject.SetActive(true);

        m_statIconSprite.SetSprite(Stat.GetIconType(m_slot.m_stat.type));
        m_spine.Skeleton.SetSkin(m_slot.m_petData.SkinName);
        m_avatarName.text = m_slot.m_petData.Name;
        m_avatarName.color = m_avatarUI.m_unequipColor;

        m_bgSprite.color = m_avatarUI.m_unequipColorBg;
        m_foreBgSprite.color = m_avatarUI.m_unequipColorForeBg;

        m_levelTxt.gameObject.SetActive(true);
        // The level number goes into a localized format string, so the exact wording comes from
        // the language table.
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_slot.m_level);

        // Clearing m_isNew after lighting the reminder means the cell and the Pet tab reminder
        // light up only the first time this slot is shown.
        if (m_slot.m_isNew)
        {
            SetReminderActive(true);
            m_avatarUI.ActivateTabReminder(AvatarUI.TAB_TYPE.Pet);
            m_slot.m_isNew = false;
        }
    }

    /// <summary>
    /// Switches the name, background and foreground colours between the AvatarUI equip and unequip
    /// sets.
    /// </summary>
    public void SetEquip(bool flag)
    {
        m_equip = flag;

        if (m_equip)
        {
            m_avatarName.color = m_avatarUI.m_equipColor;
            m_bgSprite.color = m_avatarUI.m_equipColorBg;
            m_foreBgSprite.color = m_avatarUI.m_equipColorForeBg;
        }
        else
        {
            m_avatarName.color = m_avatarUI.m_unequipColor;
            m_bgSprite.color = m_avatarUI.m_unequipColorBg;
            m_foreBgSprite.color = m_avatarUI.m_unequipColorForeBg;
        }
    }

    /// <summary>
    /// Empty cells ignore clicks. Clicking the equipped pet opens its detail popup. Any other owned
    /// pet plays a sound and passes this cell to AvatarUI.
    /// </summary>
    public void OnClick()
    {
        if (m_slot == null)
            return;

        // Clicking on the equip avatar will pop up the detail
        if(ManagerBase<PetManager>.Instance.IsEquip(m_slot))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayPetDetailUI(m_slot, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PLAYER_LEARNAURA);
        m_avatarUI.OnClickPetItem(this);
    }

    /// <summary>
    /// The info button is only active for owned cells, so m_slot is set whenever this can be
    /// clicked.
    /// </summary>
    public void OnClickInfo()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayPetDetailUI(m_slot, StageManagerUI.POP_STYLE.Stack);
    }
}
