/*
 * Shows one artifact set as a header (name, family colour and indicator sprite, set-bonus state)
 * and lays the set's item rows out in a vertical stack beneath it. Init caches the header's
 * MeshRenderer before anything measures heights, because both Arrange and GetTotalHeightBounds
 * read its bounds. UpdateSet refreshes a single row in place and then re-runs the same
 * sort-and-arrange pass that Init uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactSetItemUI : MonoBehaviour
{
    private ArtifactUI m_artifactUI;

    public tk2dTextMesh m_setNameTxt;
    public tk2dTextMesh m_setBonusTxt;
    public tk2dSlicedSprite m_setBg;
    private MeshRenderer m_setBgRenderer;
    public tk2dSprite m_setIndicatorBg;
    public tk2dSlicedSprite m_setCompleteBg;
    public GameObject m_setBonusIndicatorOnOff;
    public GameObject m_setBonusDim;
    public Transform m_container;
    public ArtifactSet m_artifactSetData;
    public List<ArtifactItemUI> m_artifactItemUIList = new List<ArtifactItemUI>();
    public tk2dUILayout m_mainLayout;
    public Color m_typeAColor;
    public Color m_typeBColor;
    public Color m_typeCColor;
    public Color m_typeGeneralColor;

    public void Init(ArtifactUI artifactUI, ArtifactSet data)
    {
        m_artifactUI = artifactUI;
        m_artifactSetData = data;
        // Cached before PopulateArtifactItem, whose Arrange call reads these bounds.
        m_setBgRenderer = m_setBg.GetComponent<MeshRenderer>();
        m_setNameTxt.text = m_artifactSetData.m_data.Name;
        PopulateArtifactItem();
        SetSpriteType();

        EnableSetBonus(m_artifactSetData.m_isSetComplete);
    }

    public int ArtifactActiveCount
    {
        get
        {
            int count = 0;
            return count;
        }
    }

    private void PopulateArtifactItem()
    {
        foreach (Artifact artifact in m_artifactSetData.m_artifacts)
        {
            SpawnItemUI(artifact);
        }
        SortType();
        Arrange();
    }

    private void SpawnItemUI(Artifact artifact)
    {
    }

    public void ClearItemUI()
    {
        // Destroys each row's GameObject and then empties the list, so later Arrange or height
        // calls never touch destroyed entries.
        for (int i = 0; i < m_artifactItemUIList.Count; i++)
        {
            Destroy(m_artifactItemUIList[i].gameObject);
        }
        m_artifactItemUIList.Clear();
    }

    /// <summary>
    /// Stacks rows downward, taking x and z from the container. The first row sits one full header
    /// height (extents.y * 2) below the container, and each later row sits below the previous one
    /// by that row's height. Example: container y 10 and header extents 0.5 put row 0 at 9; if row
    /// 0 is 1.2 tall, row 1 goes to 7.8.
    /// </summary>
    public void Arrange()
    {
        float yPos = 0;
        for (int i = 0; i < m_artifactItemUIList.Count; i++)
        {
            if (i == 0)
            {
                yPos = m_container.transform.position.y - (m_setBgRenderer.bounds.extents.y * 2);
                Vector3 tempPos = m_container.transform.position;
                tempPos.y = yPos;
                m_artifactItemUIList[i].transform.position = tempPos;
            }
            else
            {
                yPos = m_artifactItemUIList[i - 1].transform.position.y - m_artifactItemUIList[i - 1].GetHeightBound();
                Vector3 tempPos = m_container.transform.position;
                tempPos.y = yPos;
                m_artifactItemUIList[i].transform.position = tempPos;
            }
        }
    }

    public void SortType()
    {
    }
    /// <summary>
    /// Matches by reference and re-inits only the first match. The sort and layout pass runs even
    /// when no row matches.
    /// </summary>
    public void UpdateSet(Artifact artifact)
    {
        foreach (ArtifactItemUI artifactItemUI in m_artifactItemUIList)
        {
            if (artifactItemUI.m_artifactData == artifact)
            {
                artifactItemUI.Init(artifact);
                break;
            }
        }
        SortType();
        Arrange();
    }
    /// <summary>
    /// The indicator and the dim overlay are always set to opposite states.
    /// </summary>
    public void EnableSetBonus(bool flag)
    {
        m_setBonusIndicatorOnOff.SetActive(flag);
        m_setBonusDim.SetActive(!flag);
    }

    /// <summary>
    /// Picks the background colour and indicator sprite from the set's family. A family outside the
    /// four cases leaves the colour as it was.
    /// </summary>
    public void SetSpriteType()
    {
        string iconSpriteName = string.Empty;
        switch (m_artifactSetData.m_data.m_family)
        {
            case (ArtifactSetData.ArtifactFamily.FamilyA):
                m_setBg.color = m_typeAColor;
                iconSpriteName = "ui_dna_set_off_01";
                break;
            case ArtifactSetData.ArtifactFamily.FamilyB:
                m_setBg.color = m_typeBColor;
                iconSpriteName = "ui_dna_set_off_02";
                break;
            case ArtifactSetData.ArtifactFamily.FamilyC:
                m_setBg.color = m_typeCColor;
                iconSpriteName = "ui_dna_set_off_03";
                break;
            case ArtifactSetData.ArtifactFamily.General:
                m_setBg.color = m_typeGeneralColor;
                iconSpriteName = "ui_dna_set_off_04";
                break;
        }
        m_setIndicatorBg.SetSprite(iconSpriteName);
    }

    /// <summary>
    /// Header height plus the sum of row heights, for example 1 + 1.2 + 1.2 = 3.4. With no rows it
    /// is the header height alone.
    /// </summary>
    public float GetTotalHeightBounds()
    {
        float height = 0;
        height = m_setBgRenderer.bounds.extents.y * 2;
        for (int i = 0; i < m_artifactItemUIList.Count; i++)
        {
            height += m_artifactItemUIList[i].GetHeightBound();
        }
        return height;
    }
}
