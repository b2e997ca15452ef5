/*
 * Fills one row of the staff list. Init picks a state from the staff's level and copies. SetState
 * fills the level, count and progress bar, and shows the level-up button and reminder only when an
 * upgrade is ready. The row also marks the equipped staff, its orb slots and the premium icon.
 * Taps are passed to the owning StaffUI, which equips or upgrades and then rechecks reminders.
 */
using UnityEngine;

// An owned staff in the staff menu: its level, how many copies it has toward the next level, its light stones; a tap equips it.
public class StaffItemUI : MonoBehaviour
{
    public enum STATE
    {
        LevelMax,
        LevelUp,
        Progress
    }

    [HideInInspector]
    public Staff m_staff;

    public ReminderUIScript m_reminder;
    public tk2dSprite m_staffIcon;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_countTxt;
    public Transform m_progressBar;
    public ButtonBase m_levelUpButton;
    public GameObject m_maxLevelGO;
    public GameObject m_equipGO;
    public GameObject m_iapBuffIcon;
    public tk2dSprite[] m_orbIcons;

    private StaffUI m_staffUI;

    public void Init(Staff staff, StaffUI staffUI, bool newStaff)
    {
        m_staff = staff;
        m_staffUI = staffUI;

        m_levelUpButton.Init();
        m_staffIcon.SetSprite(m_staff.m_data.m_icon.SpriteName);
        // Cleared first, then set by the state. A new staff turns the reminder on afterwards,
        // whatever its state.
        m_reminder.DeactivateReminder();

        if (m_staff.IsMaxLevel)
        {
            SetState(STATE.LevelMax);
        }
        else if (m_staff.IsReadyToUpgrade)
        {
            SetState(STATE.LevelUp);
        }
        else
        {
            SetState(STATE.Progress);
        }

        if (newStaff)
        {
            m_reminder.ActivateReminder();
        }

        IsEquip(m_staff == ManagerBase<StaffManager>.Instance.m_currEquipStaff);
        SetOrbContent();
        SetIAPBuffIcon();
    }

    public void SetState(STATE state)
    {
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_staff.m_level);
        m_countTxt.text = m_staff.m_staffCount + "/" + m_staff.m_nextStaffAmountNeeded;

        Vector3 scale = m_progressBar.localScale;
        // The bar fill is copies over copies needed, clamped to the range 0 to 1. Max(1, …) keeps
        // a zero requirement from dividing by zero. Example: 3 of 10 gives 0.3 and 12 of 10 gives
        // 1. A max-level staff is always full.
        scale.x = state == STATE.LevelMax ? 1f : Mathf.Clamp01((float)m_staff.m_staffCount / Mathf.Max(1, m_staff.m_nextStaffAmountNeeded));
        m_progressBar.localScale = scale;

        m_countTxt.gameObject.SetActive(state != STATE.LevelMax);
        m_maxLevelGO.SetActive(state == STATE.LevelMax);
        m_levelUpButton.gameObject.SetActive(state == STATE.LevelUp);

        if (state == STATE.LevelUp)
        {
            m_reminder.ActivateReminder();
        }
        else
        {
            m_reminder.DeactivateReminder();
        }
    }

    public void IsEquip(bool flag)
    {
        m_equipGO.SetActive(flag);
    }

    // the light stones the staff holds are lit once owned
    public void SetOrbContent()
    {
        for (int i = 0; i < m_orbIcons.Length; i++)
        {
            // Icons past the end of the slot list, or for null slots, are hidden. A slot that
            // holds no orbs shows faded at 0.3 alpha.
            bool hasSlot = i < m_staff.m_orbSlot.Count && m_staff.m_orbSlot[i] != null;
            m_orbIcons[i].gameObject.SetActive(hasSlot);

            if (hasSlot)
            {
                m_orbIcons[i].SetAlpha(m_staff.m_orbSlot[i].m_orbCount > 0 ? 1f : 0.3f);
            }
        }
    }

    // Spirit of the Staff (premium): an extra light stone slot
    public void SetIAPBuffIcon()
    {
        m_iapBuffIcon.SetActive(ManagerBase<StaffManager>.Instance.PurchasePremiumOrbSlot);
    }

    public void OnClick()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);
        m_staffUI.EquipStaff(this);

        // The reminder stays on only while an upgrade is ready and the staff is not at max level.
        if (!m_staff.IsReadyToUpgrade || m_staff.IsMaxLevel)
        {
            m_reminder.DeactivateReminder();
        }

        m_staffUI.CheckForReminder();
    }

    public void OnClickLevelUp()
    {
        // Uses the same test that shows the level-up button. A refused upgrade is handed to
        // StaffUI.
        if (m_staff.IsMaxLevel || !m_staff.IsReadyToUpgrade)
        {
            m_staffUI.UpgradeUnavailable();
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        ManagerBase<StaffManager>.Instance.UpgradeStaff(m_staff);
        // The game is saved right after the upgrade, before the reminders are rechecked.
        SaveSystem.SaveGame(true);
        m_staffUI.CheckForReminder();
    }
}
