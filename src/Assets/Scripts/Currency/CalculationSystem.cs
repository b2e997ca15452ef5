using System;
using UnityEngine;

// The game's formulas. Curves and multipliers come from FormulaSettings (Resources/Settings/FormulaSettings),
// the bonuses from GlobalStatsManager.
public static class CalculationSystem
{
    private const int PROGRESS_PER_STAGE = 10;
    private const int BASE_CHARGE_MAX_COUNT = 600;
    private const int AUTO_CREATURE_SKILL_COST_MULTIPLIER = 5;
    private const int STAFF_DAMAGE_PER_LEVEL = 10;
    private const int STAFF_PASSIVE_DAMAGE_DIVIDER = 10;
    private const int ARTIFACT_MUTATION_BONUS_PERCENT = 5;
    private const int PET_UPGRADE_COST_PER_LEVEL = 50;
    private const int AFFECTION_POINT_PER_LEVEL = 100;

    #region Numbers

    public static string ValueToString(BigNumber value)
    {
        // a double stops near 10^308: a bigger value comes down here a thousand at a time, its units counted on
        int group = 0;
        if (value >= 1e300 || value <= -1e300)
        {
            while (value >= 1000 || value <= -1000)
            {
                value /= 1000;
                group++;
            }
        }

        return NumberUtils.ToGameDisplayString(value.ToDouble(), group);
    }

    // 10^exponent at any size (a double stops near 10^308)
    private static BigNumber PowerOfTen(double exponent)
    {
        BigNumber result = BigNumber.ONE;
        while (exponent > 300d)
        {
            result *= 1e300;
            exponent -= 300d;
        }

        return result * Math.Pow(10d, exponent);
    }

    #endregion

    #region Stage & Monsters

    // 10 progress (monsters) make a stage: progress 1-10 is stage 1
    public static int GetLevelFromProgress(int progress)
    {
        return (progress - 1) / PROGRESS_PER_STAGE + 1;
    }

    public static BigNumber CalculateMonsterHealth(int level, MONSTER_TYPE type)
    {
        FormulaSettings.MonsterHealthVariables vars = FormulaSettings.Instance.m_monsterHealthVars;

        if (type == MONSTER_TYPE.DailyBoss)
        {
            level += vars.m_dailyDungeonLevelBuff;
        }

        double exponent = GetMonsterHealthExponent(level);

        if (type == MONSTER_TYPE.Boss || type == MONSTER_TYPE.DailyBoss || type == MONSTER_TYPE.GoldenBoss)
        {
            exponent += Math.Log10(vars.m_bossMultiplier);
        }
        else if (type == MONSTER_TYPE.MiniBoss)
        {
            exponent += Math.Log10(vars.m_bossMultiplier * 0.5d);
        }

        BigNumber health = BigNumber.Round(PowerOfTen(exponent));
        return health < BigNumber.ONE ? BigNumber.ONE : health;
    }

    // log10 of a normal monster's health: m_x, growing by m_y a stage up to m_curveLvl, by m_z up to m_curveLvl2, by m_a after
    private static double GetMonsterHealthExponent(int level)
    {
        FormulaSettings.MonsterHealthVariables vars = FormulaSettings.Instance.m_monsterHealthVars;

        int firstCurveLevels = Mathf.Min(level, vars.m_curveLvl) - 1;
        int secondCurveLevels = Mathf.Clamp(level, vars.m_curveLvl, vars.m_curveLvl2) - vars.m_curveLvl;
        int superBossLevels = Mathf.Max(level - vars.m_curveLvl2, 0);

        return Math.Log10(vars.m_x) + firstCurveLevels * Math.Log10(vars.m_y)
            + secondCurveLevels * Math.Log10(vars.m_z) + superBossLevels * Math.Log10(vars.m_a);
    }

    public static BigNumber CalculateMonsterGold(int level, MONSTER_TYPE type)
    {
        FormulaSettings.MonsterGoldVariables vars = FormulaSettings.Instance.m_monsterGoldVars;

        // a part m_x of a normal monster's health, times m_y a stage
        double exponent = GetMonsterHealthExponent(level) + Math.Log10(vars.m_x) + (level - 1) * Math.Log10(vars.m_y);

        // from that stage on the monsters drop m_monsterGoldBoostMultiplier times more
        if (vars.m_monsterGoldBoostUnlockStageRequirement > 0 && level >= vars.m_monsterGoldBoostUnlockStageRequirement)
        {
            exponent += Math.Log10(vars.m_monsterGoldBoostMultiplier);
        }

        if (type == MONSTER_TYPE.Boss || type == MONSTER_TYPE.DailyBoss)
        {
            exponent += Math.Log10(vars.m_bossMultiplier);
        }
        else if (type == MONSTER_TYPE.MiniBoss)
        {
            exponent += Math.Log10(vars.m_bossMultiplier * 0.5d);
        }
        else if (type == MONSTER_TYPE.Golden)
        {
            exponent += Math.Log10(vars.m_goldenMultiplier);
        }
        else if (type == MONSTER_TYPE.GoldenBoss)
        {
            exponent += Math.Log10(vars.m_goldenBossMultiplier);
        }

        return BigNumber.Round(PowerOfTen(exponent) * GetGoldMultipliers());
    }

    // Rune links and the gold boost (raised by the Beacon of Light blessing)
    public static float GetGoldMultipliers()
    {
        GlobalStatsManager stats = ManagerBase<GlobalStatsManager>.Instance;
        float multiplier = 1f + stats.m_constellationGoldDropIncrease / 100f;

        if (stats.m_monsterGoldBoost > 0)
        {
            multiplier *= stats.m_monsterGoldBoost * (1f + stats.m_prestigeBonusBeaconOfLightModifier / 100f);
        }

        return multiplier;
    }

    // What the Lumis earn while the game is closed, up to m_offlineGoldHoursLimit hours
    public static BigNumber CalculateOfflineGold(int progress, BigNumber autoCreatureDPS, double seconds)
    {
        FormulaSettings.MonsterGoldVariables vars = FormulaSettings.Instance.m_monsterGoldVars;

        double hours = Math.Min(seconds / 3600d, vars.m_offlineGoldHoursLimit);
        int level = GetLevelFromProgress(progress);

        // bracket i holds the progress below m_offlineGoldLimitProgress[i]; the last one all beyond
        int bracket = 0;
        while (bracket < vars.m_offlineGoldLimitProgress.Length - 1 && progress >= vars.m_offlineGoldLimitProgress[bracket])
        {
            bracket++;
        }

        BigNumber monsterGold = CalculateMonsterGold(level, MONSTER_TYPE.Normal);
        BigNumber kills = autoCreatureDPS * (hours * 3600d) / CalculateMonsterHealth(level, MONSTER_TYPE.Normal);
        BigNumber gold = kills * monsterGold * (vars.m_offlineGoldMultiplier * vars.m_offlineGoldModifiers[bracket]);

        BigNumber maxGold = monsterGold * (vars.m_offlineGoldMaxMultiplier[bracket] * hours);
        if (gold > maxGold)
        {
            gold = maxGold;
        }

        float bonus = 1f + ManagerBase<GlobalStatsManager>.Instance.m_skillTreeIdleGoldIncrease / 100f;
        if ((int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
        {
            bonus *= vars.m_offlineGoldBonusMultiplier;
        }

        return gold * bonus;
    }

    #endregion

    #region Player Creatures

    // Cost of the level after 'level'; the row in use is the last whose m_a (first level) is reached
    public static BigNumber CalculatePlayerCreatureUpgradeCost(int level)
    {
        FormulaSettings.PlayerCreatureCostVariables[] rows = FormulaSettings.Instance.m_playerCreatureCostVars;
        int index = 0;
        while (index < rows.Length - 1 && level >= rows[index + 1].m_a)
        {
            index++;
        }

        FormulaSettings.PlayerCreatureCostVariables vars = rows[index];
        return BigNumber.Round(PowerOfTen(Math.Log10(vars.m_x) + (level - vars.m_a) * Math.Log10(vars.m_y)));
    }

    // The slot's damage grows from 'level' to 'newLevel' along the level curve; its bonuses stay as they are
    public static BigNumber CalculatePlayerCreatureDamageDifference(CreatureSlot slot, int level, int newLevel)
    {
        BigNumber levelDamage = GetPlayerCreatureLevelDamage(level);
        if (levelDamage <= BigNumber.ZERO)
        {
            return BigNumber.ZERO;
        }

        BigNumber damage = slot.m_finalDamage;
        return damage * GetPlayerCreatureLevelDamage(newLevel) / levelDamage - damage;
    }

    // level * m_a * m_b^(level - m_x) * m_multiplier; the row in use is the last whose m_x (first level) is reached
    public static BigNumber GetPlayerCreatureLevelDamage(int level)
    {
        FormulaSettings.PlayerCreatureDamageVariables[] rows = FormulaSettings.Instance.m_playerCreatureDamageVars;
        int index = 0;
        while (index < rows.Length - 1 && level >= rows[index + 1].m_x)
        {
            index++;
        }

        FormulaSettings.PlayerCreatureDamageVariables vars = rows[index];
        return PowerOfTen(Math.Log10(level * vars.m_a * vars.m_multiplier) + (level - vars.m_x) * Math.Log10(vars.m_b));
    }

    // Tenths of a percent in the stats, a percent here
    public static float GetStatAllPlayerCreatureBonusFromAutoDamage()
    {
        return ManagerBase<GlobalStatsManager>.Instance.m_allPlayerCreatureBonusFromAutoDamage / 10f;
    }

    public static int CalculateChargeMaxCount()
    {
        float decrease = ManagerBase<GlobalStatsManager>.Instance.m_chargeAmountMaxDecrease / 100f;
        return Mathf.Max(1, Mathf.RoundToInt(BASE_CHARGE_MAX_COUNT * (1f - decrease)));
    }

    #endregion

    #region Auto Creatures

    // Cost of the level after 'level' (level 0: the unlock)
    public static BigNumber CalculateAutoCreatureUpgradeCost(AutoCreatureSlot slot, int level)
    {
        FormulaSettings.AutoCreatureCostVariables vars = FormulaSettings.Instance.m_autoCreatureCostVars;

        double exponent = Math.Log10(slot.BaseSettings.m_baseCost) + level * Math.Log10(vars.m_x);
        if (slot.m_isEvolve)
        {
            exponent += Math.Log10(vars.m_evolveUpgradeMultiplier);
        }

        return BigNumber.Round(PowerOfTen(exponent));
    }

    public static BigNumber CalculateAutoCreatureEvolutionCost(AutoCreatureSlot slot, int level)
    {
        return BigNumber.Round(CalculateAutoCreatureUpgradeCost(slot, level) * FormulaSettings.Instance.m_autoCreatureCostVars.m_evolveCostMultiplier);
    }

    public static BigNumber CalculateAutoCreatureSkillCost(AutoCreatureSlot slot, int levelRequired)
    {
        return CalculateAutoCreatureUpgradeCost(slot, levelRequired) * AUTO_CREATURE_SKILL_COST_MULTIPLIER;
    }

    // DPS at 'level' with the global damage bonus: base damage * multiplier * level * powerBase^level (X, Y, Z: Lumi type A, B, C);
    // evolved Lumis count m_evolveConstant more levels and m_evolveMultiplier times the damage.
    // withSkills adds the slot's own skill bonuses, in the ratio of its m_finalDPS to its m_finalDPSBeforeSkill.
    public static BigNumber CalculateAutoCreatureDamage(AutoCreatureSlot slot, int level, bool withSkills)
    {
        if (level <= 0)
        {
            return BigNumber.ZERO;
        }

        FormulaSettings.AutoCreatureDamageVariables vars = FormulaSettings.Instance.m_autoCreatureDamageVars;
        AutoCreatureSlotBaseSetting baseSetting = slot.BaseSettings;

        double powerBase = vars.m_powerBaseX;
        double multiplier = vars.m_multiplierX;
        if (baseSetting.m_type == CREATURE_TYPE.TypeB)
        {
            powerBase = vars.m_powerBaseY;
            multiplier = vars.m_multiplierY;
        }
        else if (baseSetting.m_type == CREATURE_TYPE.TypeC)
        {
            powerBase = vars.m_powerBaseZ;
            multiplier = vars.m_multiplierZ;
        }

        if (slot.m_isEvolve)
        {
            level += vars.m_evolveConstant;
            multiplier *= vars.m_evolveMultiplier;
        }

        float damageBonus = 1f + ManagerBase<GlobalStatsManager>.Instance.m_allCreatureDamageIncrease / 100f;
        BigNumber damage = PowerOfTen(Math.Log10(baseSetting.m_baseDamage * multiplier * level * damageBonus) + level * Math.Log10(powerBase));

        if (withSkills && slot.m_finalDPSBeforeSkill > BigNumber.ZERO)
        {
            damage = damage * slot.m_finalDPS / slot.m_finalDPSBeforeSkill;
        }

        return damage;
    }

    #endregion

    #region Abilities

    // Cost to reach 'level': the unlock cost for level 1, then m_baseCost * m_costMultiplier^(level - 2)
    public static BigNumber CalculatePowerUpUpgradeCost(ABILITY_TYPE type, int level)
    {
        PowerUpSettings settings = AbilitySettings.Instance.GetAbilitySettings(type);

        if (level <= 1)
        {
            return BigNumber.Round(settings.m_unlockCost);
        }

        return BigNumber.Round(PowerOfTen(Math.Log10(settings.m_baseCost) + (level - 2) * Math.Log10(settings.m_costMultiplier)));
    }

    #endregion

    #region Prestige & Artifacts

    public static int CalculateRelicsForTotalQueenLevels(int totalLevels)
    {
        return totalLevels / 25;
    }

    public static int CalculateRelicsForProgress(int progress)
    {
        return Mathf.FloorToInt(Mathf.Pow(GetLevelFromProgress(progress) / 10f, 1.5f));
    }

    // each rune owned adds ARTIFACT_MUTATION_BONUS_PERCENT of the relics
    public static int CalculateRelicsForMutationBonus(int relics, int artifactsCount)
    {
        return relics * artifactsCount * ARTIFACT_MUTATION_BONUS_PERCENT / 100;
    }

    public static int CalculateTotalRelicsAmount(int totalQueenLevels, int progress, int artifactsCount)
    {
        int relics = CalculateRelicsForTotalQueenLevels(totalQueenLevels) + CalculateRelicsForProgress(progress);
        relics += CalculateRelicsForMutationBonus(relics, artifactsCount);

        return Mathf.FloorToInt(relics * (1f + ManagerBase<GlobalStatsManager>.Instance.m_constellationRelicGainIncrease / 100f));
    }

    // The stage to reach before prestiging for the next prestige reward
    public static int GetPrestigeRewardStage(int prestigeRewardLevel)
    {
        return FormulaSettings.Instance.m_gameVars.m_prestigeLevelRequirement + (prestigeRewardLevel + 1) * 10;
    }

    public static int GetPrestigeRewardRelic(int prestigeRewardLevel)
    {
        return 10 + prestigeRewardLevel * 5;
    }

    // Relics for the next rune when 'artifactsCount' are owned
    public static int CalculateBuyArtifactCost(int artifactsCount)
    {
        return Mathf.RoundToInt(10f * Mathf.Pow(artifactsCount + 1, 1.3f));
    }

    // Gems to extract a rune
    public static int CalculateSellArtifactCost(int artifactsCount, int level)
    {
        return 10 + artifactsCount * 5 + level * 2;
    }

    #endregion

    #region Staffs

    // Damage percent that each staff owned adds at this staff level
    public static int GetStaffMultiplierPerStaffCount(int level)
    {
        return level * STAFF_DAMAGE_PER_LEVEL;
    }

    public static int CalculateStaffActiveDamageMultiplier(int level, int staffCount)
    {
        return GetStaffMultiplierPerStaffCount(level) * staffCount;
    }

    // what an owned staff gives while another is equipped
    public static int CalculateStaffPassiveDamageMutliplier(int level, int staffCount)
    {
        return CalculateStaffActiveDamageMultiplier(level, staffCount) / STAFF_PASSIVE_DAMAGE_DIVIDER;
    }

    public static int GetStaffSetBonusMultiplier(int level, int setCount)
    {
        StaffSettings settings = StaffSettings.Instance;
        return (settings.SetBonusBase + settings.SetBonusIncreasePerLevel * (level - 1)) * setCount;
    }

    public static int GetStaffTotalSetBonusMultiplier(int level, int setCount)
    {
        return GetStaffSetBonusMultiplier(level, setCount);
    }

    #endregion

    #region Pets

    // Cost to reach 'level'
    public static int GetPetUpgradeCost(int level)
    {
        return (level - 1) * PET_UPGRADE_COST_PER_LEVEL;
    }

    public static int GetPetOrbBoost(int baseBoost, int level)
    {
        return baseBoost * level;
    }

    #endregion

    #region Guild

    public static int GetNewMemberLightSeedReward(int newMemberCount)
    {
        return newMemberCount * 10;
    }

    public static int GetMaxLightSeedPool(int memberCount)
    {
        return 100 + memberCount * 100;
    }

    // watching the ad doubles the light seeds claimed
    public static int GetBonusLightSeedFromWatchAd(int lightSeedGained)
    {
        return lightSeedGained;
    }

    // Affection points from 'level' to the next
    public static int GetNextAffectionPointNeed(int level)
    {
        return level * AFFECTION_POINT_PER_LEVEL;
    }

    // Affection points from level 1 to the one after 'level'
    public static int GetTotalAffectionPointNeeded(int level)
    {
        return level * (level + 1) / 2 * AFFECTION_POINT_PER_LEVEL;
    }

    public static int GetLightseedGenerated(int level)
    {
        return 10 + (level - 1) * 5;
    }

    #endregion
}
