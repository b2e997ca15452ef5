/*
 * Holds an owned artifact's level and the stats it currently adds to GlobalStatsManager.
 * ApplyStats first subtracts the stats it added last time and then adds the current-level ones, so
 * calling it again after each level-up never stacks bonuses.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Artifact
{
    public ArtifactData m_data;
    public ObscuredInt m_level;
    public ObscuredInt m_relicsUsed;

    // the stats given to GlobalStatsManager now, removed again before the next ones
    public List<Stat> m_appliedStats = new List<Stat>();

    public string IconSpriteName
    {
        get { return m_data.m_icon.SpriteName; }
    }

    /// <summary>
    /// Each bonus is base + perLvl × (level − 1), taken one level higher when currentLevel is
    /// false: base 10, perLvl 5 and level 3 give 20, or 25 for the next level.
    /// </summary>
    public Stat[] GetStats(bool currentLevel)
    {
        int level = currentLevel ? (int)m_level : (int)m_level + 1;

        Stat[] stats = new Stat[m_data.m_bonusStatType.Length];
        for (int i = 0; i < stats.Length; i++)
        {
            stats[i] = new Stat(m_data.m_bonusStatType[i], m_data.m_bonusStatBase[i] + m_data.m_bonusStatPerLvl[i] * (level - 1));
        }

        return stats;
    }

    public void ApplyStats()
    {
        RemoveStats();

        m_appliedStats.AddRange(GetStats(true));
        for (int i = 0; i < m_appliedStats.Count; i++)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_appliedStats[i].type, m_appliedStats[i].amount);
        }
    }

    public void RemoveStats()
    {
        for (int i = 0; i < m_appliedStats.Count; i++)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_appliedStats[i].type, -m_appliedStats[i].amount);
        }

        m_appliedStats.Clear();
    }

    // after a prestige the global stats start from zero: apply again without removing
    public void ReloadStats()
    {
        m_appliedStats.Clear();
        ApplyStats();
    }
}
