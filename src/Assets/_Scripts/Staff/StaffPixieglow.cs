/*
 * Gives the staff two level-scaled effects: a lasting increase to fairy skill duration held in the
 * global stats, and bonus damage to the current monster whenever a bird is clicked. Activate adds
 * the duration stat and subscribes DamageEnemy to the bird manager's click event, and Deactivate
 * removes both using the same stored totals. The click handler moves and plays a burst effect at
 * the bird, then scales the creatures' average damage before applying it to the monster.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StaffPixieglow : StaffAbility
{
    public int m_skillDurationBuffPerLvl;
    public int m_goldenBirdDmgDealtPerLvl;
    public ParticleSystem m_goldenBirdBurstEffect;

    private int m_totalBirdDamage;
    private int m_totalSkillDurationBuff;

    public override void Activate()
    {
        m_totalSkillDurationBuff = m_skillDurationBuffPerLvl * (int)m_staff.m_level;
        m_totalBirdDamage = m_goldenBirdDmgDealtPerLvl * (int)m_staff.m_level;

        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.FairySkillDurationIncrease, m_totalSkillDurationBuff);
        ManagerBase<BirdManager>.Instance.m_onClickBird += DamageEnemy;
    }

    public override void Deactivate()
    {
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.FairySkillDurationIncrease, -m_totalSkillDurationBuff);
        ManagerBase<BirdManager>.Instance.m_onClickBird -= DamageEnemy;
    }

    public override void Upgrade()
    {
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.FairySkillDurationIncrease, -m_totalSkillDurationBuff);
        m_totalSkillDurationBuff = m_skillDurationBuffPerLvl * (int)m_staff.m_level;
        m_totalBirdDamage = m_goldenBirdDmgDealtPerLvl * (int)m_staff.m_level;
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.FairySkillDurationIncrease, m_totalSkillDurationBuff);
    }

    private void DamageEnemy(BirdScript bird)
    {
        Vector3 pos = bird.transform.position;
        m_goldenBirdBurstEffect.transform.position = pos;
        m_goldenBirdBurstEffect.Play();

        // Bird damage is a multiple of the average damage: with 3 per level at level 4, the
        // average is multiplied by 12.
        BigNumber totalDamageToDeal = ManagerBase<CreatureManager>.Instance.m_averageDamage * m_totalBirdDamage;
        // Adds the monster's extra-damage percentage on top, so a value of 25 gives a factor of
        // 1.25.
        totalDamageToDeal = totalDamageToDeal * (1 + (ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100f));

        var monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;

        // An invulnerable monster takes no damage and gets no text, although the burst effect has
        // already played.
        if (!monster.m_isInvulnerable)
        {
            var numPos = monster.m_monsterDamageTextPivot.position;
            string damageStr = CalculationSystem.ValueToString(totalDamageToDeal);
            monster.DamageEnemy(totalDamageToDeal);
            ManagerBase<TextManager>.Instance.SpawnText(ref damageStr, TEXT_TYPE.Dodge, numPos);
        }
    }

    protected override string GetDescription()
    {
        m_totalSkillDurationBuff = m_skillDurationBuffPerLvl * (int)m_staff.m_level;
        m_totalBirdDamage = m_goldenBirdDmgDealtPerLvl * (int)m_staff.m_level;

        // The description template takes bird damage as {0} and the duration buff as {1}, the
        // reverse of the order they are computed in.
        return string.Format(m_staff.m_data.Description, m_totalBirdDamage, m_totalSkillDurationBuff);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        // At level 10 the next level would be 11, so "-" is returned instead of a description.
        if (nextLvl > 10)
        {
            return "-";
        }

        int nextSkillDurationBuff = m_skillDurationBuffPerLvl * nextLvl;
        int nextBirdDamage = m_goldenBirdDmgDealtPerLvl * nextLvl;

        return string.Format(m_staff.m_data.Description, nextBirdDamage, nextSkillDurationBuff);
    }
}
