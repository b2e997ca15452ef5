/*
 * Tracks every artifact defined in ArtifactSettings and splits them into owned and unowned lists
 * by level. It applies or removes their stats and link bonuses as they are bought, upgraded and
 * sold. InitManager builds one Artifact per settings entry and registers the manager with
 * SaveSystem. Levels come from LoadSaveGameData or LoadDefaultData, and StartManager then sorts
 * the artifacts by those levels. Upgrades and removals raise the CreatureManager recalculation
 * flag and fire the slot callbacks so listeners refresh. Save data stores id, level and relics
 * used for every artifact, owned or not.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class ArtifactManager : ManagerBase<ArtifactManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Id of the most recently sold artifact. BuyArtifact avoids picking it and clears it after
    /// each purchase.
    /// </summary>
    private int m_lastSoldArtifactId;

    /// <summary>
    /// Holds one Artifact per settings entry, in settings order. The owned and unowned lists hold
    /// these same objects, so a change made through either list shows here too.
    /// </summary>
    public List<Artifact> m_allArtifacts = new List<Artifact>();
    public List<Artifact> m_ownedArtifactsList = new List<Artifact>();
    public List<Artifact> m_unownedArtifactsList = new List<Artifact>();
    public List<ArtifactLink> m_activeLinks = new List<ArtifactLink>();
    public ArtifactLinkData m_linkData;
    public Transform m_nodeHolder;

    public int ArtifactsCount => m_ownedArtifactsList.Count;
    public int TotalArtifactsCount => m_allArtifacts.Count;
    /// <summary>
    /// True once the owned count reaches the number of defined artifacts.
    /// </summary>
    public bool AllArtifactObtained => ArtifactsCount >= TotalArtifactsCount;

    #region Observer
    public Callback m_updateArtifactSlots;
    public Callback<Artifact> m_updateArtifactSlot;
    public Callback m_artifactLinkUpdate;
    #endregion

    protected override void InitManager()
    {
        InitAllArtifactsList();
        m_linkData.InitLinkData();
        SaveSystem.RegisterSaveKey("ARTIFACT_KEY", Instance);
    }

    protected override void StartManager()
    {
        LoadArtifacts();
    }

    public void UpdateArtifactSlots()
    {
        if (m_updateArtifactSlots != null) m_updateArtifactSlots.Invoke();
    }

    public void UpdateArtifactSlot(Artifact artifact)
    {
        if (m_updateArtifactSlot != null) m_updateArtifactSlot.Invoke(artifact);
    }

    public void ArtifactLinkUpdate()
    {
        if (m_artifactLinkUpdate != null) m_artifactLinkUpdate.Invoke();
    }

    void InitAllArtifactsList()
    {
        ArtifactData[] settingsList = ArtifactSettings.Instance.m_allArtifactDatas;
        for(int i = 0; i < settingsList.Length; i++)
        {
            Artifact newArtifact = new Artifact();
            newArtifact.m_data = settingsList[i];

            m_allArtifacts.Add(newArtifact);
        }
    }

    void LoadArtifacts()
    {
        // The split depends on m_level at this point, so levels must already be loaded or
        // defaulted. During a prestige, owned artifacts are still listed and highlighted, but
        // their stats and linkage are not applied.
        for(int i = 0; i < m_allArtifacts.Count; i++)
        {
            if(m_allArtifacts[i].m_level > 0)
            {
                m_ownedArtifactsList.Add(m_allArtifacts[i]);
                ManagerBase<ConstellationManager>.Instance.HighlightArtifact(m_allArtifacts[i]);

                if(!ManagerBase<PrestigeManager>.Instance.isPrestiging)
                {
                    m_allArtifacts[i].ApplyStats();
                    m_linkData.UpdateLinkage(m_allArtifacts[i]);
                }
            }
            else
            {
                ManagerBase<ConstellationManager>.Instance.UnhighlightArtifact(m_allArtifacts[i]);

                m_unownedArtifactsList.Add(m_allArtifacts[i]);
            }
        }
    }

    public void ReloadArtifacts()
    {
        // Linkage is reloaded once before the loop. Then each owned artifact reloads its stats and
        // reapplies its own linkage.
        m_linkData.ReloadLinkage();

        for (int i = 0; i < m_ownedArtifactsList.Count; i++)
        {
            m_ownedArtifactsList[i].ReloadStats();
            m_linkData.UpdateLinkage(m_ownedArtifactsList[i]);
        }

        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;

        UpdateArtifactSlots();
    }

    public bool IsAnyLinkExisted() 
    {
        bool result = false;

        // Returns true at the first owned artifact that has a connected link. With no owned
        // artifacts the result stays false.
        for (int i = 0; i < m_ownedArtifactsList.Count; i++)
        {
            result = m_linkData.IsConnectedLinkExist(m_ownedArtifactsList[i]);

            if(result)
            {
                return result;
            }
        }

        return result;
    }

    public Artifact BuyArtifact()
    {
        if(m_unownedArtifactsList.Count == 0)
        {
            Debug.LogWarning("Attempting to buy new artifact but all artifact already obtained");
            return null;
        }

        Artifact purchasedArtifact = null;

        // With several candidates, it picks at random and rerolls while the pick is the last sold
        // artifact, so a sale is not bought straight back. A single remaining candidate is taken
        // even if it was just sold.
        if(m_unownedArtifactsList.Count > 1)
        {
            do
            {
                int index = UnityEngine.Random.Range(0, m_unownedArtifactsList.Count);
                purchasedArtifact = m_unownedArtifactsList[index];
            } while (purchasedArtifact.m_data.m_id == m_lastSoldArtifactId);   
        }
        else
        {
            purchasedArtifact = m_unownedArtifactsList[0];
        }

        ManagerBase<ConstellationManager>.Instance.HighlightArtifact(purchasedArtifact);
        // Raises the new artifact from level 0 to 1 with no relics spent, which applies its stats
        // and notifies the slots.
        ManagerBase<ArtifactManager>.Instance.UpgradeArtifact(purchasedArtifact, 1, 0);

        // Clearing the last-sold id lets the previously sold artifact be drawn on the next
        // purchase.
        m_lastSoldArtifactId = 0;

        m_unownedArtifactsList.Remove(purchasedArtifact);
        m_ownedArtifactsList.Add(purchasedArtifact);

        m_linkData.UpdateLinkage(purchasedArtifact);

        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.CurrentRunesOwned, (double)m_ownedArtifactsList.Count);

        return purchasedArtifact;
    }

    public int SellArtifact(Artifact artifact)
    {
        if(m_ownedArtifactsList.Count == 0)
        {
            Debug.LogWarning("Attempting to sell artifact but no artifact found!!");
            return 0;
        }

        // This is computed before removal, so ArtifactsCount still includes this artifact.
        // Example: with 4 owned and 30 relics spent on upgrades, the refund is 30 plus
        // CalculateBuyArtifactCost(3).
        int regainPrestige = CalculateSellArtifactRelicRegained(artifact);

        artifact.RemoveStats();

        m_lastSoldArtifactId = artifact.m_data.m_id;

        ManagerBase<ConstellationManager>.Instance.UnhighlightArtifact(artifact);

        // Resets level and relics to zero, so m_relicsUsed must be read before this call.
        RemoveArtifact(artifact);

        m_ownedArtifactsList.Remove(artifact);
        m_unownedArtifactsList.Add(artifact);

        m_linkData.RemoveLinkage(artifact);

        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.CurrentRunesOwned, (double)m_ownedArtifactsList.Count);

        return regainPrestige;
    }

    public void UpgradeArtifact(Artifact artifact, int upgradeLevels, int relicUsed)
    {
        artifact.m_level += upgradeLevels;
        artifact.m_relicsUsed += relicUsed;

        artifact.ApplyStats();

        // Stats have changed, so creature stats are flagged for recalculation and the slot
        // listeners are notified.
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
        UpdateArtifactSlot(artifact);
        UpdateArtifactSlots();
    }

    void RemoveArtifact(Artifact artifact)
    {
        artifact.m_level = 0;
        artifact.m_relicsUsed = 0;

        artifact.RemoveStats();

        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
        UpdateArtifactSlot(artifact);
        UpdateArtifactSlots();
    }

    public int CalculateSellArtifactRelicRegained(Artifact artifact)
    {
        // The refund is the relics spent on upgrades plus the buy cost at one fewer owned
        // artifact.
        return artifact.m_relicsUsed + CalculationSystem.CalculateBuyArtifactCost(ArtifactsCount - 1);
    }

    public bool HaveBothArtifact(ArtifactData pArtifact, ArtifactData sArtifact)
    {
        bool haveP = false;
        bool haveS = false;

        for(int i = 0; i < m_ownedArtifactsList.Count; i++)
        {
            // Matches with == on the data objects, and both flags are set in a single pass over
            // the owned artifacts.
            if(m_ownedArtifactsList[i].m_data == pArtifact) haveP = true;

            if(m_ownedArtifactsList[i].m_data == sArtifact) haveS = true;
        }

        return haveP && haveS;
    }

    public bool HaveEitherArtifact(ArtifactData pArtifact, ArtifactData sArtifact)
    {
        bool haveP = false;
        bool haveS = false;

        for (int i = 0; i < m_ownedArtifactsList.Count; i++)
        {
            if (m_ownedArtifactsList[i].m_data == pArtifact) haveP = true;

            if (m_ownedArtifactsList[i].m_data == sArtifact) haveS = true;
        }

        return haveP || haveS;
    }

    public Artifact GetArtifact(ArtifactData data)
    {
        for(int i = 0; i < m_allArtifacts.Count; i++)
        {
            // Linear search by data. A null result means the data is not among the settings
            // entries.
            if (m_allArtifacts[i].m_data == data) return m_allArtifacts[i];
        }

        Debug.LogError("Missing Artifact Data!");
        return null;
    }

    public bool OwnedArtifact(Artifact artifact)
    {
        for (int i = 0; i < m_ownedArtifactsList.Count; i++)
        {
            if (m_ownedArtifactsList[i] == artifact) return true;
        }

        return false;
    }

    public void LoadDefaultData()
    {
        // Marks every artifact unowned, so a following LoadArtifacts puts them all in the unowned
        // list.
        for (int i = 0; i < m_allArtifacts.Count; i++)
        {
            m_allArtifacts[i].m_level = 0;
            m_allArtifacts[i].m_relicsUsed = 0;
        }
    }

    #region Save & Load
    public string GetSaveGameData()
    {
        ArtifactManagerSaveData saveData = new ArtifactManagerSaveData();

        // Unowned artifacts are saved too, with level 0.
        for (int i = 0; i < m_allArtifacts.Count; i++)
        {
            ArtifactSaveData artifactSaveData = new ArtifactSaveData();
            artifactSaveData.m_id = m_allArtifacts[i].m_data.m_id;
            artifactSaveData.m_level = m_allArtifacts[i].m_level;
            artifactSaveData.m_relicUsed = m_allArtifacts[i].m_relicsUsed;

            saveData.m_artifactList.Add(artifactSaveData);
        }

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        ArtifactManagerSaveData saveData = JsonConvert.DeserializeObject<ArtifactManagerSaveData>(dataString);

        // Artifacts are matched by id, so saved values don't depend on settings order. Artifacts
        // missing from the save are reset to unowned, and saved ids with no matching artifact are
        // ignored.
        for (int i = 0; i < m_allArtifacts.Count; i++)
        {
            bool found = false;

            for (int j = 0; j < saveData.m_artifactList.Count; j++)
            {
                if (m_allArtifacts[i].m_data.m_id == saveData.m_artifactList[j].m_id)
                {
                    m_allArtifacts[i].m_level = saveData.m_artifactList[j].m_level;
                    m_allArtifacts[i].m_relicsUsed = saveData.m_artifactList[j].m_relicUsed;

                    found = true;

                    break;
                }
            }

            if (!found)
            {
                m_allArtifacts[i].m_level = 0;
                m_allArtifacts[i].m_relicsUsed = 0;
            }
        }
    }
    #endregion
}
