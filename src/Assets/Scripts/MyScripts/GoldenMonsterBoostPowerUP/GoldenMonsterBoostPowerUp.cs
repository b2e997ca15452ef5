/// <summary>
/// Raises the golden monster chance stat by a configured boost while active and, if a battle is
/// running against a normal monster, switches it to a golden one at once. Init loads the settings
/// and connects the activation timer's completion to Deactivate, which subtracts the same boost.
/// PrestigeDeactivate subtracts the boost directly when active before calling the base, so the stat
/// is restored without going through Deactivate. The description value is the raw boost number.
/// </summary>
public class GoldenMonsterBoostPowerUp : PowerUp
{
    private GoldenMonsterBoostPowerUpSettings m_goldenMonsterBoostPowerUpSettings;

    public override void Init()
    {
        m_powerUpSettings =
            AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.GoldenMonsterBoostPowerUp);
        m_goldenMonsterBoostPowerUpSettings = (GoldenMonsterBoostPowerUpSettings)m_powerUpSettings;
        
        m_activationTime.SetUpdateCompleteCallback(Deactivate);
    }

    protected override float CalculateActivationTime()
    {
        return m_powerUpSettings.m_defaultDuration;
    }

    protected override void ActivateInternal()
    {
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.GoldenMonsterChanceIncrease,
            m_goldenMonsterBoostPowerUpSettings.m_chanceBoost);

        if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Battle)
        {
            if (ManagerBase<MonsterManager>.Instance.CurrentMonster.m_monsterType == MONSTER_TYPE.Normal)
            {
                ManagerBase<MonsterManager>.Instance.SwitchToGoldenMonster();
            }
        }
    }

    protected override void DeactivateInternal()
    {
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.GoldenMonsterChanceIncrease,
            -m_goldenMonsterBoostPowerUpSettings.m_chanceBoost);
    }

    public override void PrestigeDeactivate()
    {
        if (IsActivate)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.GoldenMonsterChanceIncrease,
                -m_goldenMonsterBoostPowerUpSettings.m_chanceBoost);
        }
        
        base.PrestigeDeactivate();
    }

    public override string GetDescriptionDynamicValueString()
    {
        return m_goldenMonsterBoostPowerUpSettings.m_chanceBoost.ToString();
    }
}
