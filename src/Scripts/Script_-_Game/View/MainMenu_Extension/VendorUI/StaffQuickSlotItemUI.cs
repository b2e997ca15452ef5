/*
 * One quick-slot entry for a staff. It is hidden until the staff is owned, and it routes clicks to
 * its parent StaffQuickSlotUI, which also supplies the toggle colours.
 */
using UnityEngine;

public class StaffQuickSlotItemUI : MonoBehaviour {
    //===========Properties=============
    public StaffQuickSlotUI m_staffQuickSlotUI;
    public tk2dSprite m_staffSprite;
    public tk2dSprite m_toggleSprite;

    private Staff m_staff;

    //============Methods=============
    public void Init(Staff staff) {
        m_staff = staff;
        m_staffSprite.SetSprite(m_staff.m_data.m_fullIcon.SpriteName);

        // Hidden while the staff count is zero; UnlockNew shows it once the staff is obtained.
        gameObject.SetActive(m_staff.m_staffCount > 0);

        SetEquip(false);
    }

    public void SetEquip(bool flag) {
        if (flag == true) {
            //==Toggle on==
            m_staffSprite.transform.SetLocalPositionY(-0.4f);
            m_toggleSprite.color = m_staffQuickSlotUI.m_activateColor;
        } else {
            //==Toggle off==
            m_staffSprite.transform.SetLocalPositionY(-0.58f);
            m_toggleSprite.color = m_staffQuickSlotUI.m_deactivateColor;
        }
    }

    public void UnlockNew() {
        if (gameObject.activeSelf == true) {
            return;
        }

        gameObject.SetActive(true);
    }

    public void OnClick() {
        // Only requests the equip; the highlight changes when the parent receives StaffManager's
        // equip event and calls SetEquip.
        m_staffQuickSlotUI.OnClickStaff(m_staff);
    }
}
