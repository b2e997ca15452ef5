/*
 * Temporarily raises monster gold through a global stat. Init hooks Deactivate to the end of the
 * activation timer, then waits until the stage manager reports the game started; if the activation
 * timer still has duration left at that point, the boost is switched back on with ActivateOnInit.
 * Activation adds the multiplier to the MonsterGoldBoost stat and deactivation subtracts the same
 * amount, each followed by a recalculation of monster gold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterGoldBoostPowerUp : PowerUp
{
	private MonsterGoldBoostPowerUpSettings m_monsterGoldBoostPowerUpSettings;

	public override void Init()
	{
		m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.MonsterGoldBoostPowerUp);
		m_monsterGoldBoostPowerUpSettings = (MonsterGoldBoostPowerUpSettings)m_powerUpSettings;
		m_activationTime.SetUpdateCompleteCallback(Deactivate);

        StartCoroutine(WaitForGameToStart());
	}

    private IEnumerator WaitForGameToStart()
    {
        while (!ManagerBase<StageManager>.Instance.m_gameStarted)
        {
            yield return null;
        }

        if (m_activationTime.GetDuration() > 0)
        {
            ActivateOnInit();
        }
    }

	protected override float CalculateActivationTime()
	{
		return m_powerUpSettings.m_defaultDuration;
	}

	protected override void ActivateInternal()
	{
		ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.MonsterGoldBoost, m_monsterGoldBoostPowerUpSettings.m_goldBoostMultiplier);
		ManagerBase<MonsterManager>.Instance.RecalculateMonsterGold();
	}

	protected override void DeactivateInternal()
	{
		ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.MonsterGoldBoost, -m_monsterGoldBoostPowerUpSettings.m_goldBoostMultiplier);
		ManagerBase<MonsterManager>.Instance.RecalculateMonsterGold();
	}

    protected override float CalculateCooldownTime()
    {
		return m_monsterGoldBoostPowerUpSettings.m_defaultCooldown;
    }

    /// <summary>
    /// The empty override keeps the base reset from running, so the level, talent, state and timers
    /// of this power-up are left as they are on prestige.
    /// </summary>
    public override void PrestigeDeactivate() { }

    public override string GetDescriptionDynamicValueString()
    {
        return m_monsterGoldBoostPowerUpSettings.m_goldBoostMultiplier.ToString();
    }
}
