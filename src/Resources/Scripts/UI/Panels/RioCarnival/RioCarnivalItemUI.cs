/*
 * Shows one carnival dress set as two child panels, with index 0 for the body dress and index 1
 * for the headdress. Init looks up both Dress objects, sets their costs and the set name, then
 * calls UpdateContent. That refreshes the owned and price panels and reads the favourite counts
 * from the parent popup's event mission. Clicking a panel opens the detail UI for that piece
 * unless the popup is scrolling.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class RioCarnivalItemUI : MonoBehaviour
{ 
    public RioCarnivalMainPopUp m_rioCarnivalMainPopUp;
    public ChildPanelUI[] m_panelList;
    public tk2dTextMesh m_dressSetNameTxt;

    private RioCarnivalDressData m_data;

    /// <summary>
    /// Assumes m_panelList holds at least two entries. Panel 0 gets the body dress and its cost,
    /// panel 1 the headdress and its cost, and both costs are truncated to int.
    /// </summary>
    public void Init(RioCarnivalDressData data)
    {
        m_data = data;
        Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(
            m_data.m_dressData.m_id, m_data.m_dressData.m_dressType);
        Dress headdress = ManagerBase<AvatarManager>.Instance.GetDress(
            m_data.m_headDressData.m_id, m_data.m_headDressData.m_dressType);

        m_panelList[0].Init(dress);
        m_panelList[0].SetCamPointNeeded((int)m_data.m_bodyDressCost);
        m_panelList[1].Init(headdress);
        m_panelList[1].SetCamPointNeeded((int)m_data.m_headDressCost);

        // The localization key is this prefix followed by the body dress id, looked up in the
        // Events table.
        m_dressSetNameTxt.text = Language.Get("event_carnival_dresssetname" + m_data.m_dressData.m_id, "Events");
        UpdateContent();
    }

    /// <summary>
    /// Needs Init to have run first, since it reads each panel's m_dress. Call it again after
    /// ownership or favourites change.
    /// </summary>
    public void UpdateContent()
    {
        m_panelList[0].UpdateContent();
        m_panelList[0].SetFavCount(m_rioCarnivalMainPopUp.m_eventMission.GetFavCount(m_panelList[0].m_dress));
        m_panelList[1].UpdateContent();
        m_panelList[1].SetFavCount(m_rioCarnivalMainPopUp.m_eventMission.GetFavCount(m_panelList[1].m_dress));
    }

    /// <summary>
    /// Ignores the tap while the parent list is scrolling, so a drag does not open the detail view.
    /// </summary>
    public void OnClickDressPanel()
    {
        if (m_rioCarnivalMainPopUp.m_isScrolling)
        {
            return;
        }
        ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalDetailUI(m_data, m_data.m_dressData, StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickHeadDressPanel()
    {
        if (m_rioCarnivalMainPopUp.m_isScrolling)
        {
            return;
        }
        ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalDetailUI(m_data, m_data.m_headDressData, StageManagerUI.POP_STYLE.Stack);
    }

    [Serializable]
    public class ChildPanelUI
    {
        public SkeletonAnimation m_spineAnim;
        public ButtonBase m_panelButton;
        public IconText m_featherIconTxt;
        public IconText m_favCountIconTxt;
        public GameObject m_pricePanel;
        public GameObject m_ownedPanel;
        [HideInInspector]
        public Dress m_dress;
        [HideInInspector]
        public int m_packetNeeded;
        [HideInInspector]
        public int m_favCount;

        /// <summary>
        /// Stores the dress, prepares the button and applies the dress's skin to the Spine
        /// animation.
        /// </summary>
        public void Init(Dress dressData)
        {
            m_dress = dressData;
            m_panelButton.Init();
            ManagerBase<AvatarManager>.Instance.SetSkin(m_spineAnim, m_dress.m_dressData, true);
        }

        /// <summary>
        /// Stores the cost in m_packetNeeded and shows it next to the feather icon.
        /// </summary>
        public void SetCamPointNeeded(int point)
        {
            m_packetNeeded = point;
            m_featherIconTxt.SetText(m_packetNeeded.ToString(), true, false);
        }

        public void SetFavCount(int favCount)
        {
            m_favCount = favCount;
            m_favCountIconTxt.SetText(m_favCount.ToString(), true, false);
        }

        /// <summary>
        /// Exactly one of the owned and price panels is active, depending on whether the dress is
        /// owned.
        /// </summary>
        public void UpdateContent()
        {
            m_ownedPanel.SetActive(m_dress.m_owned);
            m_pricePanel.SetActive(!m_dress.m_owned);
        }
    }
}
