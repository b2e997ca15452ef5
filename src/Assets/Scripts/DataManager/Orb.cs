/*
 * Holds one orb's data and stone count and feeds its two stats into GlobalStatsManager. ApplyStats
 * subtracts the stats it added last time, then recomputes and adds the new ones, so calling it
 * again after a stone or pet change updates the totals without stacking; m_orbApplied marks that
 * there is something to remove.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Orb
{
    public OrbData m_data;
    public ObscuredInt m_orbCount;
    public bool m_orbApplied;

    // the stats given to GlobalStatsManager now, removed again before the next ones
    public List<Stat> m_appliedStats = new List<Stat>();

    public void Init(OrbData data)
    {
        m_data = data;
    }

    // every stone owned is a level; the pets bound to this orb raise it by their boost (%)
    public Stat[] GetStats()
    {
        // A count of zero still gives the level 1 stats.
        int level = Mathf.Max((int)m_orbCount, 1);
        // With base 10, 2 per level, 3 stones and a 50% pet boost: (10 + 2 * 2) * 150 / 100 = 21;
        // the integer division rounds down.
        int boost = 100 + PetBoost;

        return new Stat[]
        {
            new Stat(m_data.m_primaryBonus, (m_data.m_primaryBase + m_data.m_primaryPerLvl * (level - 1)) * boost / 100),
            new Stat(m_data.m_secondaryBonus, (m_data.m_secondaryBase + m_data.m_secondaryPerLvl * (level - 1)) * boost / 100)
        };
    }

    public void ApplyStats()
    {
        if (m_orbApplied)
        {
            for (int i = 0; i < m_appliedStats.Count; i++)
            {
                ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_appliedStats[i].type, -m_appliedStats[i].amount);
            }
        }

        m_appliedStats.Clear();
        m_appliedStats.AddRange(GetStats());

        for (int i = 0; i < m_appliedStats.Count; i++)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_appliedStats[i].type, m_appliedStats[i].amount);
        }

        m_orbApplied = true;
    }

    public void ReloadStats()
    {
        ApplyStats();
    }

    private int PetBoost
    {
        get
        {
            int boost = 0;
            List<PetSkinSlot> ownedSkins = ManagerBase<PetManager>.Instance.m_ownedSkinList;
            for (int i = 0; i < ownedSkins.Count; i++)
            {
                // Counts only skins that carry a stat and whose pet is bound to this same OrbData
                // instance.
                if (ownedSkins[i].m_stat != null && ownedSkins[i].m_petData.m_orbData == m_data)
                    boost += ownedSkins[i].m_stat.amount;
            }

            return boost;
        }
    }
}
