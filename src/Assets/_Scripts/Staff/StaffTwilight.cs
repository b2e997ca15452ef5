/*
 * Grants gold each time the creature manager reports that charge damage was dealt, worth the
 * current level's monster gold raised by a level-scaled percentage. The percentage lives in one
 * field set on Activate and Upgrade. Deactivate only unsubscribes, since no global stat was
 * changed.
 */
using UnityEngine;

public class StaffTwilight : StaffAbility 
{
    public int m_starDustGainPerLvl;

    private int m_totalStarDustGain;

    public override void Activate()
    {
        m_totalStarDustGain = m_starDustGainPerLvl * (int)m_staff.m_level;
        ManagerBase<CreatureManager>.Instance.m_onChargeDmgDealt += OnChargeDmgDealt;
    }

    public override void Deactivate()
    {
        ManagerBase<CreatureManager>.Instance.m_onChargeDmgDealt -= OnChargeDmgDealt;
    }

    public override void Upgrade()
    {
        m_totalStarDustGain = m_starDustGainPerLvl * (int)m_staff.m_level;
    }

    private void OnChargeDmgDealt()
    {
        BigNumber goldGained = BigNumber.ZERO;
        Enemy currMonster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        Transform shineTransform = ManagerBase<PlayerManager>.Instance.m_player.m_wandShineTransform;
        // With 10 per level at level 2 the bonus is 20%, giving 1.2 times the monster's gold.
        // Dividing by 100f keeps the fraction from being truncated to an integer.
        goldGained = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (1 + (m_totalStarDustGain / 100f));
        ManagerBase<PlayerManager>.Instance.AddGold(goldGained);
        // A fixed four coin particles fly from the wand shine position to the currency icon.
        ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(goldGained, 4, shineTransform.position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
    }

    protected override string GetDescription()
    {
        m_totalStarDustGain = m_starDustGainPerLvl * (int)m_staff.m_level;
        return string.Format(m_staff.m_data.Description, m_totalStarDustGain);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        int nextStarDustGain = m_starDustGainPerLvl * nextLvl;
        return string.Format(m_staff.m_data.Description, nextStarDustGain);
    }
}
