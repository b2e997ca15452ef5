// A fairy's slot: all three level together (CreatureManager.UpgradeCreature); a prestige brings them back to level 1.
public class PlayerCreatureSlot : CreatureSlot
{
    public PlayerCreatureSlotBaseSetting BaseSettings
    {
        get { return (PlayerCreatureSlotBaseSetting)m_baseSetting; }
    }

    public override void RecalculateStats()
    {
        CreatureManager creatureManager = ManagerBase<CreatureManager>.Instance;
        GlobalStatsManager globalStats = ManagerBase<GlobalStatsManager>.Instance;

        // Example: own increase 10 and all-creature increase 20, staff multiplier 1 and skill
        // increase 0 give level damage × 1.3.
        m_finalDamage = CalculationSystem.GetPlayerCreatureLevelDamage(m_level)
            * ((1f + (m_damageIncrease + globalStats.m_allCreatureDamageIncrease) / 100f) * GetStaffDamageMultiplier()
            * (1f + globalStats.m_allPlayerCreatureSkillDamageIncrease / 100f));

        // Keepers of the Light (premium)
        if (creatureManager.PurchasedKeepersOfTheLight)
        {
            m_finalDamage *= creatureManager.KeeperOfLightMultiplier;
        }

        // the auras that add a part of the Lumis' DPS
        m_finalDamage += creatureManager.m_totalAutoCreatureDPS * (CalculationSystem.GetStatAllPlayerCreatureBonusFromAutoDamage() / 100f);

        RecalculateHitStats(0);
    }

    public override void PrestigeReset()
    {
        // Base reset runs first, then level 1 is set, so RecalculateStats works from level 1.
        base.PrestigeReset();
        m_level = 1;
        RecalculateStats();
    }
}
