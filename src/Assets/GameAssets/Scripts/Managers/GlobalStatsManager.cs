/*
 * Keeps the game's global modifier totals as public integer fields grouped by area, plus an array
 * of per-orb pet boosts. Sources change a total through UpdateStats, which adds a delta, or
 * SetStats, which overwrites it. Both methods resolve a Stat.Type to a reference to the matching
 * storage through GetStatField, so a single mapping serves both. PrestigeReset zeroes every public
 * modifier field and every orb slot.
 */
using UnityEngine;

// The stat modifiers of the whole game, summed from abilities, staffs, blessings, runes, pets, orbs and dresses.
// Nothing is saved: each source applies its stats again when it loads.
public class GlobalStatsManager : ManagerBase<GlobalStatsManager>
{
    /// <summary>
    /// Header only groups the fields that follow in the Unity inspector and has no effect at
    /// runtime.
    /// </summary>
    [Header("Creatures")]
    public int m_allCreatureDamageIncrease;
    public int m_allCreatureCriticalChanceIncrease;
    public int m_allCreatureCriticalDamageIncrease;
    public int m_allCreatureChargeDamageIncrease;
    public int m_allCreatureDamageVsBoss;
    public int m_allAutoCreatureSpawnSpeedIncrease;
    public int m_allAutoCreatureCriticalExtraDamage;
    public int m_allPlayerCreatureSkillDamageIncrease;
    public int m_allPlayerCreatureBonusFromAutoDamage;
    public int m_staffPiercingBoost;

    [Header("Monsters")]
    public int m_monsterGoldBoost;
    public int m_goldenMonsterChanceIncrease;
    public int m_monsterReceiveExtraDmg;
    public int m_bossTimerSpeedReduce;
    public int m_progressDistanceReduced;

    [Header("Skills")]
    public int m_skillGoldAmountIncrease;
    public int m_fairySkillDurationIncrease;
    public int m_chargeCountMutliplier;
    public int m_chargeAmountMaxDecrease;
    public int m_doubleFairyChanceIncrease;
    public int m_skillTreeIdleGoldIncrease;
    public int m_skillNukeCooldownReduce;
    public int m_skillGoldCooldownReduce;
    public int m_skillAutoSpawnDurationIncrease;
    public int m_skillAutoSpawnCooldownReduce;
    public int m_skillCriticalDurationIncrease;
    public int m_skillCriticalCooldownReduce;
    public int m_skillExtraAutoDurationIncrease;
    public int m_skillExtraAutoCooldownReduce;
    public int m_skillExtraPlayerDurationIncrease;
    public int m_skillExtraPlayerCooldownReduce;

    [Header("Prestige")]
    public int m_prestigeStartProgress;
    public int m_prestigeBonusStaffDamage;
    public int m_prestigeBonusArtifactDamage;
    public int m_prestigeBonusBeaconOfLightModifier;
    public int m_prestigeBonusExtraAeroliteAfterLightUp;

    [Header("Constellation")]
    public int m_constellationCriticalDamageIncrease;
    public int m_constellationGoldDropIncrease;
    public int m_constellationChargeDamageIncrease;
    public int m_constellationRelicGainIncrease;

    // pet boost of each orb, by orb id - 1
    public int[] m_petBoostOrb = new int[15];

    /// <summary>
    /// Scratch target for stat types that GetStatField does not map: writes land here instead of
    /// throwing, so they change no gameplay field, but they accumulate across calls.
    /// </summary>
    private int m_unknownStat;

    /// <summary>
    /// Adds a delta, so a source that applied +10 can remove its effect with -10; applying the same
    /// source twice stacks.
    /// </summary>
    public void UpdateStats(Stat.Type type, int amount)
    {
        GetStatField(type) += amount;
    }

    /// <summary>
    /// Overwrites the total, which discards the contributions of every other source of that stat.
    /// </summary>
    public void SetStats(Stat.Type type, int amount)
    {
        GetStatField(type) = amount;
    }

    /// <summary>
    /// Zeroes the modifiers so that sources can re-apply their stats from scratch; m_unknownStat is
    /// left as it is.
    /// </summary>
    public void PrestigeReset()
    {
        m_allCreatureDamageIncrease = 0;
        m_allCreatureCriticalChanceIncrease = 0;
        m_allCreatureCriticalDamageIncrease = 0;
        m_allCreatureChargeDamageIncrease = 0;
        m_allCreatureDamageVsBoss = 0;
        m_allAutoCreatureSpawnSpeedIncrease = 0;
        m_allAutoCreatureCriticalExtraDamage = 0;
        m_allPlayerCreatureSkillDamageIncrease = 0;
        m_allPlayerCreatureBonusFromAutoDamage = 0;
        m_staffPiercingBoost = 0;

        m_monsterGoldBoost = 0;
        m_goldenMonsterChanceIncrease = 0;
        m_monsterReceiveExtraDmg = 0;
        m_bossTimerSpeedReduce = 0;
        m_progressDistanceReduced = 0;

        m_skillGoldAmountIncrease = 0;
        m_fairySkillDurationIncrease = 0;
        m_chargeCountMutliplier = 0;
        m_chargeAmountMaxDecrease = 0;
        m_doubleFairyChanceIncrease = 0;
        m_skillTreeIdleGoldIncrease = 0;
        m_skillNukeCooldownReduce = 0;
        m_skillGoldCooldownReduce = 0;
        m_skillAutoSpawnDurationIncrease = 0;
        m_skillAutoSpawnCooldownReduce = 0;
        m_skillCriticalDurationIncrease = 0;
        m_skillCriticalCooldownReduce = 0;
        m_skillExtraAutoDurationIncrease = 0;
        m_skillExtraAutoCooldownReduce = 0;
        m_skillExtraPlayerDurationIncrease = 0;
        m_skillExtraPlayerCooldownReduce = 0;

        m_prestigeStartProgress = 0;
        m_prestigeBonusStaffDamage = 0;
        m_prestigeBonusArtifactDamage = 0;
        m_prestigeBonusBeaconOfLightModifier = 0;
        m_prestigeBonusExtraAeroliteAfterLightUp = 0;

        m_constellationCriticalDamageIncrease = 0;
        m_constellationGoldDropIncrease = 0;
        m_constellationChargeDamageIncrease = 0;
        m_constellationRelicGainIncrease = 0;

        // The loop runs over the array's own length, so the reset follows any change to the size
        // of m_petBoostOrb.
        for (int i = 0; i < m_petBoostOrb.Length; i++)
        {
            m_petBoostOrb[i] = 0;
        }
    }

    /// <summary>
    /// Returning ref int lets UpdateStats and SetStats write through the same lookup instead of
    /// keeping a second switch for assignment.
    /// </summary>
    private ref int GetStatField(Stat.Type type)
    {
        // The offset from PetBoostOrbA1 is used as the array index, so A1 maps to slot 0; this
        // relies on A1 through C5 being consecutive enum values that fit within the 15 slots.
        if (type >= Stat.Type.PetBoostOrbA1 && type <= Stat.Type.PetBoostOrbC5)
        {
            return ref m_petBoostOrb[type - Stat.Type.PetBoostOrbA1];
        }

        // Any type not matched in this switch falls through to the warning and the scratch field.
        switch (type)
        {
            case Stat.Type.AllCreatureDamageIncrease: return ref m_allCreatureDamageIncrease;
            case Stat.Type.AllCreatureCriticalChanceIncrease: return ref m_allCreatureCriticalChanceIncrease;
            case Stat.Type.AllCreatureCriticalDamageIncrease: return ref m_allCreatureCriticalDamageIncrease;
            case Stat.Type.AllCreatureChargeDamageIncrease: return ref m_allCreatureChargeDamageIncrease;
            case Stat.Type.AllCreatureDamageVsBoss: return ref m_allCreatureDamageVsBoss;
            case Stat.Type.AllAutoCreatureSpawnSpeedIncrease: return ref m_allAutoCreatureSpawnSpeedIncrease;
            case Stat.Type.AllAutoCreatureCriticalExtraDamage: return ref m_allAutoCreatureCriticalExtraDamage;
            case Stat.Type.AllPlayerCreatureSkillDamageIncrease: return ref m_allPlayerCreatureSkillDamageIncrease;
            case Stat.Type.AllPlayerCreatureBonusFromAutoDamage: return ref m_allPlayerCreatureBonusFromAutoDamage;
            case Stat.Type.StaffPiercingBoost: return ref m_staffPiercingBoost;
            case Stat.Type.MonsterGoldBoost: return ref m_monsterGoldBoost;
            case Stat.Type.GoldenMonsterChanceIncrease: return ref m_goldenMonsterChanceIncrease;
            case Stat.Type.MonsterReceiveExtraDmg: return ref m_monsterReceiveExtraDmg;
            case Stat.Type.BossTimerSpeedReduce: return ref m_bossTimerSpeedReduce;
            case Stat.Type.ProgressDistanceReduced: return ref m_progressDistanceReduced;
            case Stat.Type.SkillGoldAmountIncrease: return ref m_skillGoldAmountIncrease;
            case Stat.Type.FairySkillDurationIncrease: return ref m_fairySkillDurationIncrease;
            case Stat.Type.ChargeCountMultiplier: return ref m_chargeCountMutliplier;
            case Stat.Type.ChargeAmountMaxDecrease: return ref m_chargeAmountMaxDecrease;
            case Stat.Type.PrestigeStartProgress: return ref m_prestigeStartProgress;
        }

        Debug.LogWarning("[GLOBAL_STATS_MANAGER] Not a global stat: " + type);
        return ref m_unknownStat;
    }
}
