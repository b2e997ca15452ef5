/*
 * Bar of staff quick slots that mirrors StaffManager's owned and equipped staff. Init caches the
 * bar's position, pairs each staff with a slot in list order, highlights the currently equipped
 * staff, and subscribes to the obtained and equip events. The handlers look up slots with the
 * dictionary indexer, so the equipped staff and any staff raised by those events must be among the
 * mapped ones. Clicks flow from a slot to OnClickStaff and then to StaffManager.Equip; the
 * highlight moves only when the equip event comes back.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class StaffQuickSlotUI : MonoBehaviour {
    //=================Properties=================
    public StaffQuickSlotItemUI[] m_staffSlots;
    public Transform m_itemUIContainer;

    private Staff m_currEquipStaff;

    /// <summary>
    /// Maps each staff to its slot; filled only by PopulateStaffItem.
    /// </summary>
    private Dictionary<Staff, StaffQuickSlotItemUI> m_quickSlotItemUI = new Dictionary<Staff, StaffQuickSlotItemUI>();

    private Vector3 m_initialPos;

    public Color m_activateColor;
    public Color m_deactivateColor;


    //================Methods=================
    public void Init() {
        // The world position at Init is the reference for Hide, so Init must run while the bar
        // sits at its shown position.
        m_initialPos = transform.position;

        //==Populate staff item==
        PopulateStaffItem();

        //==Cache staff equip==
        m_currEquipStaff = ManagerBase<StaffManager>.Instance.m_currEquipStaff;
        m_quickSlotItemUI[m_currEquipStaff].SetEquip(true);

        //==Register events==
        ManagerBase<StaffManager>.Instance.m_staffObtained += OnStaffObtained;
        ManagerBase<StaffManager>.Instance.m_staffEquip += OnStaffEquip;
    }

    public void Hide(bool flag, bool instant = false) {
        float yPosDest = 0f;

        if (flag == true) {
            // Hiding slides the bar 3.5 units below its initial y; showing returns it to that y,
            // tweened over 0.5 s unless instant.
            yPosDest = m_initialPos.y - 3.5f;
        } else {
            yPosDest = m_initialPos.y;
        }

        if (instant == true) {
            transform.SetPositionY(yPosDest);
        } else {
            transform.DOMoveY(yPosDest, 0.5f);
        }
    }

    private void PopulateStaffItem() {
        List<Staff> allStaffs = ManagerBase<StaffManager>.Instance.m_allStaffs;
        for (int i = 0; i < allStaffs.Count; i++) {
            //==max size limit==
            if (i > m_staffSlots.Length - 1) {
                break;
            }

            m_staffSlots[i].Init(allStaffs[i]);
            m_quickSlotItemUI.Add(allStaffs[i], m_staffSlots[i]);
        }
    }

    private void OnStaffObtained(Staff staff) {
        m_quickSlotItemUI[staff].UnlockNew();
    }

    private void OnStaffEquip(Staff staff) {
        if (staff == null) {
            return;
        }

        // Re-equipping the current staff is ignored, which also skips unhighlighting and
        // rehighlighting the same slot.
        if (m_currEquipStaff == staff) {
            return;
        }

        m_quickSlotItemUI[m_currEquipStaff].SetEquip(false);
        m_currEquipStaff = staff;
        m_quickSlotItemUI[m_currEquipStaff].SetEquip(true);
    }

    public void OnClickStaff(Staff staff) {

        //==sfx if equip staff == same, do no play sfx==
        if (staff != ManagerBase<StaffManager>.Instance.m_currEquipStaff) {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);
        }

        ManagerBase<StaffManager>.Instance.Equip(staff);
    }
}
