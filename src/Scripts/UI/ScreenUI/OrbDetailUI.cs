/*
 * Shows every orb as a grid of item UIs, with a detail panel for the one clicked. Init builds the
 * grid once from the orb manager's list and subscribes to its orb obtained event for the life of
 * the object, so the matching item refreshes even while the popup is closed. Open refreshes every
 * item and hides the panel until an item is clicked. The click turns off that item's reminder and
 * fills the panel from its orb.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrbDetailUI : PopUpBase
{
    private const int ORBS_PER_ROW = 5;

    [Header("Orb List")]
    public GameObject m_orbItemUISample;
    public Transform m_container;
    public float m_xGap = 1.5f;
    public float m_yGap = 1.5f;

    [Header("Info Panel")]
    public GameObject m_infoPanel;
    public tk2dSprite m_infoIcon;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dTextMesh m_quantityTxt;
    public tk2dTextMesh[] m_statTxtList;

    private List<OrbDetailItemUI> m_orbItemUIList = new List<OrbDetailItemUI>();

    public override void Init()
    {
        List<Orb> allOrbs = ManagerBase<OrbManager>.Instance.m_allOrbs;
        Vector3 pos = m_orbItemUISample.transform.position;

        // The sample is switched on only while cloning, so the copies start active, and is turned
        // off again afterwards.
        m_orbItemUISample.SetActive(true);
        for (int i = 0; i < allOrbs.Count; i++)
        {
            GameObject itemUIObj = Instantiate(m_orbItemUISample);
            // Assigning transform.parent keeps the world position, and the scale is set back to 1
            // afterwards.
            itemUIObj.transform.parent = m_container;
            itemUIObj.transform.localScale = Vector3.one;
            // Items fill rows of five, left to right and then downward. For example, index 7 sits
            // at column 2 and row 1, that is x + 2·xGap and y − yGap.
            itemUIObj.transform.position = new Vector3(pos.x + m_xGap * (i % ORBS_PER_ROW), pos.y - m_yGap * (i / ORBS_PER_ROW), pos.z);

            OrbDetailItemUI itemUI = itemUIObj.GetComponent<OrbDetailItemUI>();
            itemUI.Init(this, allOrbs[i]);
            m_orbItemUIList.Add(itemUI);
        }
        m_orbItemUISample.SetActive(false);

        ManagerBase<OrbManager>.Instance.m_orbObtained += UpdateOrbItem;

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        for (int i = 0; i < m_orbItemUIList.Count; i++)
        {
            m_orbItemUIList[i].UpdateInfo();
        }

        m_infoPanel.SetActive(false);
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickItemUI(OrbDetailItemUI itemUI)
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        Orb orb = itemUI.m_orbData;
        itemUI.m_reminder.DeactivateReminder();

        m_infoPanel.SetActive(true);
        m_infoIcon.SetSprite(orb.m_data.m_icon.SpriteName);
        m_nameTxt.text = orb.m_data.Name;
        m_descriptionTxt.text = orb.m_data.Description;
        m_quantityTxt.text = "x" + orb.m_orbCount;

        Stat[] stats = orb.GetStats();
        for (int i = 0; i < stats.Length && i < m_statTxtList.Length; i++)
        {
            m_statTxtList[i].text = stats[i].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        }
    }

    private void UpdateOrbItem(Orb orb)
    {
        for (int i = 0; i < m_orbItemUIList.Count; i++)
        {
            // Matching is by reference, and the loop stops at the first item holding that orb.
            if (m_orbItemUIList[i].m_orbData == orb)
            {
                m_orbItemUIList[i].UpdateInfo();
                break;
            }
        }
    }
}
