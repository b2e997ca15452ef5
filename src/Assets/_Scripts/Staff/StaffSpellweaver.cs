/*
 * Raises all creature damage by a level-scaled amount for each main power-up currently active. A
 * coroutine polls the active count every frame. When the count changes, UpdateAbilityDamage swaps
 * the previous total in the global stats for the new one, so the stat carries the latest total
 * rather than a sum of them. Upgrade reapplies the buff itself with the new per-ability value,
 * because the coroutine reacts only to changes in the count.
 */
using UnityEngine;
using System.Collections;

public class StaffSpellweaver : StaffAbility 
{
    public int m_allDamageBuffPerLvl;

    private int m_damageBuffPerAbility;
    private int m_totalAbilityActive;
    private int m_totalDmgBuff;

    private Coroutine m_checkAbilityActiveRoutine;

    public override void Activate()
    {
        // With 2 per level at level 5, each active power-up is worth 10.
        m_damageBuffPerAbility = m_allDamageBuffPerLvl * (int)m_staff.m_level;
        m_totalDmgBuff = 0;
        m_totalAbilityActive = 0;

        m_checkAbilityActiveRoutine = StartCoroutine(CheckAbilityActiveRoutine());
    }

    public override void  Deactivate()
    {
        StopCoroutine(m_checkAbilityActiveRoutine);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureDamageIncrease, -m_totalDmgBuff);
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    }

    public override void Upgrade()
    {
        m_damageBuffPerAbility = m_allDamageBuffPerLvl * (int)m_staff.m_level;

        m_totalAbilityActive = ManagerBase<AbilityManager>.Instance.GetMainPowerUpsCountActive();

        if (m_totalAbilityActive > 0)
        {
            UpdateAbilityDamage();
        }        
    }

    private IEnumerator CheckAbilityActiveRoutine()
    {
        // Activate sets the count to 0 before starting this routine, so power-ups that are already
        // active are picked up on the first frame.
        int currCheck = m_totalAbilityActive;

        while (true)
        {
            m_totalAbilityActive = ManagerBase<AbilityManager>.Instance.GetMainPowerUpsCountActive();

            if (currCheck != m_totalAbilityActive)
            {
                UpdateAbilityDamage();
                currCheck = m_totalAbilityActive;
            }

            yield return null;
        }
    }

    private void UpdateAbilityDamage()
    {
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureDamageIncrease, -m_totalDmgBuff);
        // Three active power-ups at 10 each give a total of 30, replacing whatever total was
        // applied before.
        m_totalDmgBuff = m_damageBuffPerAbility * m_totalAbilityActive;
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureDamageIncrease, m_totalDmgBuff);
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    }

    protected override string GetDescription()
    {
        m_damageBuffPerAbility = m_allDamageBuffPerLvl * (int)m_staff.m_level;
        return string.Format(m_staff.m_data.Description, m_damageBuffPerAbility);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        int nextDamageBuffPerAbility = m_allDamageBuffPerLvl * nextLvl;
        return string.Format(m_staff.m_data.Description, nextDamageBuffPerAbility);
    }
}
