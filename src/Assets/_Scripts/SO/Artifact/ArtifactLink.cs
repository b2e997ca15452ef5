/*
 * One constellation line between two artifacts, with the percentage bonuses it grants while it is
 * active. SetLinkActive records the flag and lights or dims the line in the link's color, and
 * IsLinkOf matches either end.
 */
using UnityEngine;

[System.Serializable]
public class ArtifactLink
{
    public ArtifactData m_primaryArtifact;
    public ArtifactData m_secondaryArtifact;
    public ConstellationLineUI m_line;
    public ArtifactLinkColor m_color;

    [Header("Constellation bonus (%)")]
    public int m_criticalDamageIncrease;
    public int m_goldDropIncrease;
    public int m_chargeDamageIncrease;
    public int m_relicGainIncrease;

    public bool LinkActivated { get; private set; }

    public bool IsLinkOf(ArtifactData data)
    {
        return m_primaryArtifact == data || m_secondaryArtifact == data;
    }

    public void SetLinkActive(bool flag)
    {
        LinkActivated = flag;

        if (flag)
            m_line.ActivateLine(m_color);
        else
            m_line.DeactivateLine(m_color);
    }
}
