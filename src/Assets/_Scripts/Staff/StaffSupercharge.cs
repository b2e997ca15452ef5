/*
 * Applies two level-scaled stats while active: more charge damage for all creatures, and a
 * decrease to the maximum charge amount. Activate adds both to the global stats and Deactivate
 * subtracts the same stored totals. Upgrade subtracts the old totals before adding the recomputed
 * ones, which keeps the stats from stacking. Each of these three methods also sets the creature
 * manager's flag to recalculate auto-creature stats.
 */
using UnityEngine;

public class StaffSupercharge : StaffAbility 
{
    public int m_chargeDmgIncreasePerLvl;
    public int m_chargeMaxDecreasePerLvl;

    private int m_totalChargeDmgIncrease;
    private int m_totalChargeMaxDecrease;

    public override void Activate()
    {
        m_totalChargeDmgIncrease = m_chargeDmgIncreasePerLvl * (int)m_staff.m_level;
        // With 5 per level for damage and 2 per level for the maximum decrease, level 3 gives
        // totals of 15 and 6.
        m_totalChargeMaxDecrease = m_chargeMaxDecreasePerLvl * (int)m_staff.m_level;
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureChargeDamageIncrease, m_totalChargeDmgIncrease);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.ChargeAmountMaxDecrease, m_totalChargeMaxDecrease);
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    }

    public override void Deactivate()
    {
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureChargeDamageIncrease, -m_totalChargeDmgIncrease);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.ChargeAmountMaxDecrease, -m_totalChargeMaxDecrease);
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    }

    public override void Upgrade()
    {
        // The old totals must be removed before they are overwritten below; otherwise the amounts
        // already added could no longer be subtracted.
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureChargeDamageIncrease, -m_totalChargeDmgIncrease);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.ChargeAmountMaxDecrease, -m_totalChargeMaxDecrease);
        m_totalChargeDmgIncrease = m_chargeDmgIncreasePerLvl * (int)m_staff.m_level;
        m_totalChargeMaxDecrease = m_chargeMaxDecreasePerLvl * (int)m_staff.m_level;
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureChargeDamageIncrease, m_totalChargeDmgIncrease);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.ChargeAmountMaxDecrease, m_totalChargeMaxDecrease);
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    }

    protected override string GetDescription()
    {
        m_totalChargeDmgIncrease = m_chargeDmgIncreasePerLvl * (int)m_staff.m_level;
        m_totalChargeMaxDecrease = m_chargeMaxDecreasePerLvl * (int)m_staff.m_level;
        // The template takes the max-charge decrease as {0} and the damage increase as {1}, the
        // reverse of the order computed above.
        return string.Format(m_staff.m_data.Description, m_totalChargeMaxDecrease,
                                                        m_totalChargeDmgIncrease);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            // At level 10 the next level would be 11, so "-" is returned instead of a description.
            return "-";
        }

        int nextChargeDmgIncrease = m_chargeDmgIncreasePerLvl * nextLvl;
        int nextChargeMaxDecrease = m_chargeMaxDecreasePerLvl * nextLvl;

        return string.Format(m_staff.m_data.Description, nextChargeMaxDecrease,
                                                        nextChargeDmgIncrease);
    }
}
