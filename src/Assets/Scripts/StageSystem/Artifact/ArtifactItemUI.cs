/*
 * Fills one list entry for an artifact with its icon, name, level and one text line per stat. A
 * tap opens the artifact's detail pop-up stacked over the list.
 */
using UnityEngine;

public class ArtifactItemUI : MonoBehaviour
{
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh[] m_statTxtList;
    public MeshRenderer m_bgRenderer;

    public Artifact m_artifactData;

    public void Init(Artifact artifact)
    {
        m_artifactData = artifact;

        m_iconSprite.SetSprite(artifact.IconSpriteName);
        m_nameTxt.text = artifact.m_data.Name;
        m_levelTxt.text = "Lv. " + artifact.m_level;

        Stat[] stats = artifact.GetStats(true);
        // Stats beyond the number of text slots are not shown, and slots beyond the number of
        // stats keep their old text.
        for (int i = 0; i < stats.Length && i < m_statTxtList.Length; i++)
        {
            m_statTxtList[i].text = stats[i].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        }
    }

    public float GetHeightBound()
    {
        // Doubles the half-height of the background's world-space bounds; for example, extents.y
        // 0.75 gives 1.5.
        return m_bgRenderer.bounds.extents.y * 2;
    }

    public void OnClickItem()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNE_TAP);
        ManagerBase<StageManagerUI>.Instance.DisplayArtifactDetail(m_artifactData, null, StageManagerUI.POP_STYLE.Stack);
    }
}
