/*
 * On every ability activation reported by the ability manager, grants gold worth the current
 * level's monster gold plus a level-scaled percentage, and shows coins flying from the wand to the
 * currency icon. The percentage is computed on Activate and Upgrade, and Deactivate only
 * unsubscribes.
 */
using UnityEngine;

public class StaffRapidFire : StaffAbility
{
    public int m_starDustGainPerLvl;

    private int m_totalBuffStardustGain;

    public override void Activate()
    {
        m_totalBuffStardustGain = m_starDustGainPerLvl * (int)m_staff.m_level;
        ManagerBase<AbilityManager>.Instance.m_onAbilityActivate += OnAbilityActivated;
    }

    public override void Deactivate()
    {
        ManagerBase<AbilityManager>.Instance.m_onAbilityActivate -= OnAbilityActivated;
    }

    public override void Upgrade()
    {
        m_totalBuffStardustGain = m_starDustGainPerLvl * (int)m_staff.m_level;
    }

    private void OnAbilityActivated()
    {
        BigNumber goldGained = BigNumber.ZERO;
        Enemy currMonster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        Transform shineTransform = ManagerBase<PlayerManager>.Instance.m_player.m_wandShineTransform;
        // With 5 per level at level 4 the bonus is 20%, so the gold is 1.2 times the monster's
        // gold. Dividing by 100f keeps the fraction from being truncated.
        goldGained = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (1 + (m_totalBuffStardustGain / 100f));
        ManagerBase<PlayerManager>.Instance.AddGold(goldGained);
        // Unity's integer Random.Range excludes its upper bound, so 5 to 9 coin particles are
        // spawned.
        ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(goldGained, Random.Range(5, 10), shineTransform.position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
    }

    protected override string GetDescription()
    {
        m_totalBuffStardustGain = m_starDustGainPerLvl * (int)m_staff.m_level;
        return string.Format(m_staff.m_data.Description, m_totalBuffStardustGain);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        int nextBuffStardustGain = m_starDustGainPerLvl * nextLvl;
        return string.Format(m_staff.m_data.Description, nextBuffStardustGain);
    }
}
