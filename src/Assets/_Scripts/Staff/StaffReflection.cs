/*
 * Adds a level-scaled amount of charge to the creatures each time the creature manager reports a
 * dodge. The amount is kept in one field, set on Activate and Upgrade and read by the dodge
 * handler, so an upgrade takes effect on the next dodge without resubscribing.
 */
using UnityEngine;

public class StaffReflection : StaffAbility 
{
    public int m_chargeGainFromDodgePerLvl;

    private int m_totalChargeGain;

    public override void Activate()
    {
        m_totalChargeGain = m_chargeGainFromDodgePerLvl * (int)m_staff.m_level;
        ManagerBase<CreatureManager>.Instance.m_onDodgeOccur += OnDodgeOccur;
    }

    public override void Deactivate()
    {
        ManagerBase<CreatureManager>.Instance.m_onDodgeOccur -= OnDodgeOccur;
    }

    public override void Upgrade()
    {
        m_totalChargeGain = m_chargeGainFromDodgePerLvl * (int)m_staff.m_level;
    }

    private void OnDodgeOccur()
    {
        // With 2 per level at level 3, each dodge adds 6 charge.
        ManagerBase<CreatureManager>.Instance.AddChargeCount(m_totalChargeGain);
    }

    protected override string GetDescription()
    {
        m_totalChargeGain = m_chargeGainFromDodgePerLvl * (int)m_staff.m_level;
        return string.Format(m_staff.m_data.Description, m_totalChargeGain);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        int nextChargeGain = m_chargeGainFromDodgePerLvl * nextLvl;
        return string.Format(m_staff.m_data.Description, nextChargeGain);
    }
}
