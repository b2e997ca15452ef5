// A Lumi's slot: level 0 until attracted; it learns its skills at their level requirements, evolves at
// CreatureSettings.m_autoCreatureEvolveLevel and then learns them again. One Lumi leaves the queen every m_finalSpawnInterval.
public class AutoCreatureSlot : CreatureSlot
{
    public int m_skillLevel;
    public bool m_isEvolve;

    public BigNumber m_finalDPS;
    public BigNumber m_finalDPSBeforeSkill;
    public float m_finalSpawnInterval;

    public AutoCreatureSlotBaseSetting BaseSettings
    {
        get { return (AutoCreatureSlotBaseSetting)m_baseSetting; }
    }

    // applies the learned skills again (an evolved Lumi learned them all once before evolving)
    public override void Init()
    {
        CreatureSkill[] skills = BaseSettings.m_skills;
        // An evolved Lumi applies every skill once, then m_skillLevel more from the start. With 4
        // skills and m_skillLevel 2, that is 6 bonuses at indices 0, 1, 2, 3, 0, 1.
        int learnedCount = m_isEvolve ? skills.Length + m_skillLevel : m_skillLevel;

        for (int i = 0; i < learnedCount; i++)
        {
            Stat statBonus = skills[i % skills.Length].m_statBonus;
            if (statBonus.IsNotGlobalStats())
            {
                UpdateStats(statBonus.type, statBonus.amount);
            }
            else
            {
                ManagerBase<GlobalStatsManager>.Instance.UpdateStats(statBonus.type, statBonus.amount);
            }
        }

        RecalculateStats();
    }

    public override void RecalculateStats()
    {
        m_finalDPSBeforeSkill = CalculationSystem.CalculateAutoCreatureDamage(this, m_level, false);
        m_finalDPS = m_finalDPSBeforeSkill * ((1f + m_damageIncrease / 100f) * GetStaffDamageMultiplier());

        GlobalStatsManager globalStats = ManagerBase<GlobalStatsManager>.Instance;
        // Own and global spawn speed bonuses add before dividing. For example, 10s with 25% plus
        // 25% gives 10 / 1.5, about 6.67s.
        m_finalSpawnInterval = BaseSettings.m_spawnInterval / (1f + (m_spawnSpeedIncrease + globalStats.m_allAutoCreatureSpawnSpeedIncrease) / 100f);
        // This is the damage of one spawned Lumi: DPS times seconds between spawns.
        m_finalDamage = m_finalDPS * m_finalSpawnInterval;

        RecalculateHitStats(globalStats.m_allAutoCreatureCriticalExtraDamage);
    }

    public bool CanEvolve()
    {
        return !m_isEvolve && m_level >= CreatureSettings.Instance.m_autoCreatureEvolveLevel;
    }

    public void Evolve()
    {
        m_isEvolve = true;
        // Resetting to 0 makes Init's second pass start again from the first skill.
        m_skillLevel = 0;
    }

    public override void PrestigeReset()
    {
        base.PrestigeReset();
        m_level = 0;
        m_skillLevel = 0;
        m_isEvolve = false;
        RecalculateStats();
    }
}
