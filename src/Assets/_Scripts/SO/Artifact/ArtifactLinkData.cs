/*
 * Keeps the constellation links' activity in step with the artifacts the player owns.
 * UpdateLinkage turns on the links that touch a given artifact once both of their ends are owned,
 * and RemoveLinkage turns off every active link touching an artifact. Both then re-sum the bonuses
 * into GlobalStatsManager and notify ArtifactManager. ArtifactManager.m_activeLinks is the shared
 * list of active links that these methods add to, remove from and sum.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactLinkData : MonoBehaviour
{
    public List<ArtifactLink> artifactLinkList = new List<ArtifactLink>();
    public tk2dSpriteData[] m_linkColorGroups;

    public void InitLinkData()
    {
        for (int i = 0; i < artifactLinkList.Count; i++)
        {
            artifactLinkList[i].SetLinkActive(false);
        }
    }

    public void ReloadLinkage()
    {
        // Clearing the shared list and dimming every line leaves no link active, so the re-sum
        // below sets all four constellation bonuses to zero. Links come back only through
        // UpdateLinkage.
        ManagerBase<ArtifactManager>.Instance.m_activeLinks.Clear();
        InitLinkData();
        UpdateConstellationStats();
    }

    public void UpdateLinkage(Artifact artifact)
    {
        ArtifactManager artifactManager = ManagerBase<ArtifactManager>.Instance;
        bool linkChanged = false;

        for (int i = 0; i < artifactLinkList.Count; i++)
        {
            ArtifactLink link = artifactLinkList[i];
            // Skipping links that are already active keeps m_activeLinks free of duplicates, which
            // would otherwise be summed twice.
            if (!link.LinkActivated && link.IsLinkOf(artifact.m_data) && artifactManager.HaveBothArtifact(link.m_primaryArtifact, link.m_secondaryArtifact))
            {
                link.SetLinkActive(true);
                artifactManager.m_activeLinks.Add(link);
                linkChanged = true;
            }
        }

        if (linkChanged)
        {
            UpdateConstellationStats();
            artifactManager.ArtifactLinkUpdate();
        }
    }

    public void RemoveLinkage(Artifact artifact)
    {
        ArtifactManager artifactManager = ManagerBase<ArtifactManager>.Instance;
        bool linkChanged = false;

        for (int i = 0; i < artifactLinkList.Count; i++)
        {
            ArtifactLink link = artifactLinkList[i];
            if (link.LinkActivated && link.IsLinkOf(artifact.m_data))
            {
                link.SetLinkActive(false);
                artifactManager.m_activeLinks.Remove(link);
                linkChanged = true;
            }
        }

        if (linkChanged)
        {
            UpdateConstellationStats();
            artifactManager.ArtifactLinkUpdate();
        }
    }

    public bool IsConnectedLinkExist(Artifact artifact)
    {
        for (int i = 0; i < artifactLinkList.Count; i++)
        {
            if (artifactLinkList[i].LinkActivated && artifactLinkList[i].IsLinkOf(artifact.m_data))
                return true;
        }

        return false;
    }

    public tk2dSpriteData GetArtifactLinkColorGroup(ArtifactLinkColor aColor)
    {
        // m_linkColorGroups must hold one entry per ArtifactLinkColor value in enum order, because
        // the color's integer value is the index.
        return m_linkColorGroups[(int)aColor];
    }

    // the constellation bonuses are the sums of the active links
    private void UpdateConstellationStats()
    {
        List<ArtifactLink> activeLinks = ManagerBase<ArtifactManager>.Instance.m_activeLinks;
        GlobalStatsManager globalStats = ManagerBase<GlobalStatsManager>.Instance;

        // Totals are rebuilt from zero each time, so two active links giving 10 and 5 critical
        // damage set the bonus to 15 rather than adding to an old value.
        globalStats.m_constellationCriticalDamageIncrease = 0;
        globalStats.m_constellationGoldDropIncrease = 0;
        globalStats.m_constellationChargeDamageIncrease = 0;
        globalStats.m_constellationRelicGainIncrease = 0;

        for (int i = 0; i < activeLinks.Count; i++)
        {
            globalStats.m_constellationCriticalDamageIncrease += activeLinks[i].m_criticalDamageIncrease;
            globalStats.m_constellationGoldDropIncrease += activeLinks[i].m_goldDropIncrease;
            globalStats.m_constellationChargeDamageIncrease += activeLinks[i].m_chargeDamageIncrease;
            globalStats.m_constellationRelicGainIncrease += activeLinks[i].m_relicGainIncrease;
        }
    }
}
