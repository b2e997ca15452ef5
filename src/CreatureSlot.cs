/*
 * Holds a creature's level, its learned percent bonuses and the final stats derived from them.
 * UpdateStats adds a bonus to one of the slot's own counters or passes any other stat to
 * GlobalStatsManager. A subclass's RecalculateStats must set m_finalDamage before it calls
 * RecalculateHitStats, which combines the slot's bonuses with the global ones. The resets clear
 * only the slot's counters, and subclasses recalculate after them.
 */
using CodeStage.AntiCheat.ObscuredTypes;

// The saved, levelled state of a fairy (PlayerCreatureSlot) or a Lumi (AutoCreatureSlot) and its final stats.
// The bonuses are the auras and skills the creature learned, in percent; CreatureManager applies them again after a load or a prestige.
public abstract class CreatureSlot
{
    public int m_id;
    public CREATURE_SLOT_TYPE m_slotType;
    public CreatureSlotBaseSetting m_baseSetting;
    public ObscuredInt m_level;

    public int m_damageIncrease;
    public int m_criticalChanceIncrease;
    public int m_criticalDamageIncrease;
    public int m_criticalExtraDamage;
    public int m_chargeDamageIncrease;
    public int m_damageVsBoss;
    public int m_spawnSpeedIncrease;

    public BigNumber m_finalDamage;
    public BigNumber m_finalCriticalExtraDamage;
    public BigNumber m_chargeDamage;
    /// <summary>
    /// A percent out of 100: Creature.HitMonster crits when Random.Range(0, 100) is below it. So 25
    /// gives a 25% chance, and 100 or more always crits.
    /// </summary>
    public int m_finalCriticalChance;
    /// <summary>
    /// A percent of normal damage: 250 makes a critical hit 2.5 times the damage, before the extra
    /// critical damage is added.
    /// </summary>
    public int m_finalCriticalDamage;
    public int m_finalDodgeChance;
    public int m_finalDamageVsBoss;
    public float m_finalChargeDamage;

    public float FinalCriticalDamageMultiplier
    {
        // Dividing by 100f, not 100, keeps 150 as 1.5 instead of integer 1.
        get { return m_finalCriticalDamage / 100f; }
    }

    /// <summary>
    /// Here it only recalculates; AutoCreatureSlot overrides it to apply its learned skills first.
    /// </summary>
    public virtual void Init()
    {
        RecalculateStats();
    }

    public abstract void RecalculateStats();

    // a stat the creature itself can't use goes to the global stats
    public void UpdateStats(Stat.Type type, int amount)
    {
        switch (type)
        {
            // The switch adds rather than sets, so applying the same bonus twice doubles it; that
            // is why the resets clear these counters before bonuses are applied again.
            case Stat.Type.AllCreatureDamageIncrease:
                m_damageIncrease += amount;
                break;
            case Stat.Type.AllCreatureCriticalChanceIncrease:
                m_criticalChanceIncrease += amount;
                break;
            case Stat.Type.AllCreatureCriticalDamageIncrease:
                m_criticalDamageIncrease += amount;
                break;
            case Stat.Type.AllAutoCreatureCriticalExtraDamage:
                m_criticalExtraDamage += amount;
                break;
            case Stat.Type.AllCreatureChargeDamageIncrease:
                m_chargeDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureDamageVsBoss:
                m_damageVsBoss += amount;
                break;
            case Stat.Type.AllAutoCreatureSpawnSpeedIncrease:
                m_spawnSpeedIncrease += amount;
                break;
            default:
                ManagerBase<GlobalStatsManager>.Instance.UpdateStats(type, amount);
                break;
        }
    }

    public virtual void SuperPrestigeReset()
    {
        // Clears the seven bonus counters only; level and final stats stay until RecalculateStats
        // runs, as the subclasses' PrestigeReset does after this.
        m_damageIncrease = 0;
        m_criticalChanceIncrease = 0;
        m_criticalDamageIncrease = 0;
        m_criticalExtraDamage = 0;
        m_chargeDamageIncrease = 0;
        m_damageVsBoss = 0;
        m_spawnSpeedIncrease = 0;
    }

    public virtual void PrestigeReset()
    {
        SuperPrestigeReset();
    }

    // the staffs' damage bonus (StaffManager), raised by the prestige bonus on staffs
    protected float GetStaffDamageMultiplier()
    {
        // Example: a TotalDamageMultiplier of 200 with a 50 percent prestige bonus gives 300, so
        // the returned multiplier is 4.
        float staffDamage = ManagerBase<StaffManager>.Instance.TotalDamageMultiplier * (1f + ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage / 100f);
        return 1f + staffDamage / 100f;
    }

    // the stats that follow from m_finalDamage, set by the subclass first
    protected void RecalculateHitStats(int globalCriticalExtraDamage)
    {
        GlobalStatsManager globalStats = ManagerBase<GlobalStatsManager>.Instance;

        // Base, own and global percents are summed with no clamp, so the chance can exceed 100.
        m_finalCriticalChance = m_baseSetting.m_baseCriticalChance + m_criticalChanceIncrease + globalStats.m_allCreatureCriticalChanceIncrease;
        m_finalCriticalDamage = m_baseSetting.m_baseCriticalDamage + m_criticalDamageIncrease + globalStats.m_allCreatureCriticalDamageIncrease
            + globalStats.m_constellationCriticalDamageIncrease;
        // A percent of m_finalDamage: 1,000 damage with 20 own and 30 global percent gives 500
        // extra on a critical.
        m_finalCriticalExtraDamage = m_finalDamage * ((m_criticalExtraDamage + globalCriticalExtraDamage) / 100f);
        // Dodge comes only from the base setting; no bonus changes it.
        m_finalDodgeChance = m_baseSetting.m_baseDodge;
        m_finalDamageVsBoss = m_damageVsBoss + globalStats.m_allCreatureDamageVsBoss;
        // Example: a base multiplier of 2 with 50 percent in total increases gives 3, so
        // m_chargeDamage is three times m_finalDamage.
        m_finalChargeDamage = m_baseSetting.m_baseChargeDamageMultiplier
            * (1f + (m_chargeDamageIncrease + globalStats.m_allCreatureChargeDamageIncrease + globalStats.m_constellationChargeDamageIncrease) / 100f);
        m_chargeDamage = m_finalDamage * m_finalChargeDamage;
    }
}
