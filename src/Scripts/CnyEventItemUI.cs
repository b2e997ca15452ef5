/*
 * Shows one Chinese New Year dress set as two panels: the body dress at index 0 and the head dress
 * at index 1. Init looks up both Dress records by id and type, sets each panel's packet cost and
 * skin, and loads the set's localized name and description. UpdateContent shows each panel's owned
 * view or price view from the dress's owned flag.
 */
using System;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class CnyEventItemUI : MonoBehaviour
{
    /// <summary>
    /// Serializable so each panel's visuals are wired in the inspector; the hidden fields are
    /// filled at runtime.
    /// </summary>
    [Serializable]
    public class ChildPanelUI
    {
        public SkeletonAnimation m_spineAnim;

        public ButtonBase m_panelButton;
        public IconText m_packetIconTxt;
        public IconText m_favCountIconTxt;

        public GameObject m_pricePanel;
        public GameObject m_ownedPanel;

        [HideInInspector]
        public Dress m_dress;
        [HideInInspector]
        public int m_packetNeeded;
        [HideInInspector]
        public int m_favCount;

        public void Init(Dress dressData)
        {
            m_dress = dressData;

            m_panelButton.Init();
            // Applies the dress to the panel's Spine skeleton, so the preview shows the actual
            // outfit.
            ManagerBase<AvatarManager>.Instance.SetSkin(m_spineAnim, m_dress.m_dressData, true);
        }

        public void SetCamPointNeeded(int point)
        {
            m_packetNeeded = point;
            m_packetIconTxt.SetText(m_packetNeeded.ToString(), true, false);
        }

        public void SetFavCount(int favCount)
        {
            m_favCount = favCount;
            m_favCountIconTxt.SetText(m_favCount.ToString(), true, false);
        }

        public void UpdateContent()
        {
            // The owned and price panels are set opposite to each other, so only one of them
            // shows.
            m_ownedPanel.SetActive(m_dress.m_owned);
            m_pricePanel.SetActive(!m_dress.m_owned);
        }
    }

    public CnyEventMainPopUp m_cnyEventMainPopUp;

    public ChildPanelUI[] m_panelList;
    public tk2dTextMesh m_dressSetNameTxt;
    public tk2dTextMesh m_flavourTxtDesc;

    CnyEvtDressData m_data;

    public void Init(CnyEvtDressData data)
    {
        m_data = data;

        Dress dressData = ManagerBase<AvatarManager>.Instance.GetDress(m_data.m_dressData.m_id, m_data.m_dressData.m_dressType);
        Dress headDressData = ManagerBase<AvatarManager>.Instance.GetDress(m_data.m_headDressData.m_id, m_data.m_headDressData.m_dressType);

        m_panelList[0].Init(dressData);
        // The cost is cast to int, so any fractional part is dropped before display.
        m_panelList[0].SetCamPointNeeded((int)m_data.m_bodyDressCost);

        m_panelList[1].Init(headDressData);
        m_panelList[1].SetCamPointNeeded((int)m_data.m_headDressCost);

        // Both text keys are built from the body dress id, e.g. id 3 gives
        // "event_cny_dresssetname3".
        m_dressSetNameTxt.text = Language.Get("event_cny_dresssetname" + m_data.m_dressData.m_id, "Events");
        m_flavourTxtDesc.text = Language.Get("event_cny_dresssetdesc" + m_data.m_dressData.m_id, "Events");

        UpdateContent();
    }

    public void UpdateContent()
    {
        m_panelList[0].UpdateContent();
        m_panelList[1].UpdateContent();
    }

    public void OnClickDressPanel()
    {

    }

    public void OnClickHeadDressPanel()
    {

    }
}
