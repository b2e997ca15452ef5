/*
 * Turns a count of player taps into an extra tap attack and, while active, adds a level-scaled
 * piercing boost to the global stats. Activate computes the level totals, subscribes OnTap to the
 * stage's tap event, applies the boost and starts a per-frame coroutine. OnTap only counts taps
 * and raises a flag, and the coroutine performs the attack a short delay later. Deactivate undoes
 * the subscription, the stat and the coroutine, so it relies on Activate having run first.
 */
using UnityEngine;
using System.Collections;

public class StaffPiercing : StaffAbility
{
    public int m_tapDmgBoostPerLvl;
    public int m_baseNumTapNeeded;
    public int m_tapNeededPerLvl;

    private int m_totalTapDmgBoost;
    private int m_totalTapNeeded;

    private int m_numTap;
    private bool m_attack = false;
    private Coroutine m_checkToDmgRoutine;

    public override void Activate()
    {
        m_totalTapDmgBoost = m_tapDmgBoostPerLvl * (int)m_staff.m_level;
        // The tap requirement shrinks with level: with a base of 20 and 1 per level, level 5 needs
        // 15 taps.
        m_totalTapNeeded = m_baseNumTapNeeded - (m_tapNeededPerLvl * (int)m_staff.m_level);

        m_attack = false;
        ManagerBase<StageManager>.Instance.m_onTap += OnTap;
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.StaffPiercingBoost, m_totalTapDmgBoost);
        ManagerBase<CreatureManager>.Instance.m_recalculateCreatureStats = true;

        m_checkToDmgRoutine = StartCoroutine(CheckToDmgRoutine());
    }

    public override void Deactivate()
    {
        StopCoroutine(m_checkToDmgRoutine);
        ManagerBase<StageManager>.Instance.m_onTap -= OnTap;
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.StaffPiercingBoost, -m_totalTapDmgBoost);
        ManagerBase<CreatureManager>.Instance.m_recalculateCreatureStats = true;
    }

    public override void Upgrade()
    {
        // Subtracting the old total before adding the new one keeps the global stat from stacking
        // across upgrades.
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.StaffPiercingBoost, -m_totalTapDmgBoost);
        m_totalTapDmgBoost = m_tapDmgBoostPerLvl * (int)m_staff.m_level;
        m_totalTapNeeded = m_baseNumTapNeeded - (m_tapNeededPerLvl * (int)m_staff.m_level);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.StaffPiercingBoost, m_totalTapDmgBoost);
        ManagerBase<CreatureManager>.Instance.m_recalculateCreatureStats = true;
    }

    private void OnTap()
    {
        m_numTap++;
        // The count is checked after it is incremented, so a requirement of 1 or less sets the
        // flag on every tap.
        if (m_numTap >= m_totalTapNeeded)
        {
            m_numTap = 0;
            m_attack = true;
        }
    }

    private IEnumerator CheckToDmgRoutine()
    {
        while (true)
        {
            if (m_attack)
            {
                // Taps keep counting during this 0.1 s wait, and the flag is cleared only after
                // the attack, so a second threshold reached meanwhile merges into this one attack.
                yield return new WaitForSeconds(0.1f);
                ManagerBase<CreatureManager>.Instance.TapAttack();
                m_attack = false;
            }

            yield return null;
        }
    }

    protected override string GetDescription()
    {
        m_totalTapDmgBoost = m_tapDmgBoostPerLvl * (int)m_staff.m_level;
        m_totalTapNeeded = m_baseNumTapNeeded - (m_tapNeededPerLvl * (int)m_staff.m_level);

        // The description template takes the damage boost as {0} and the taps needed as {1}.
        return string.Format(m_staff.m_data.Description, m_totalTapDmgBoost, m_totalTapNeeded);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        int nextTapDmgBoost = m_tapDmgBoostPerLvl * nextLvl;
        int nextTapNeeded = m_baseNumTapNeeded - (m_tapNeededPerLvl * nextLvl);
        return string.Format(m_staff.m_data.Description, nextTapDmgBoost, nextTapNeeded);
    }
}
