/*
 * Runs a timed ability that raises every creature's critical chance by a level-based amount and
 * applies one of three talent effects. Activation starts PerformRitual, which moves a glowing orb,
 * plays the explosion and the talent's lunar particle, then applies the talent and the critical
 * bonus through GlobalStatsManager. Deactivation subtracts the same amounts and sets the creature
 * recalculation flag. GetTalentIndex chooses which lunarParticleList entry each phase uses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CriticalPowerUp : PowerUp
{
	/// <summary>
	/// Bonus actually applied, kept so deactivation removes the same amount even if the level
	/// changes.
	/// </summary>
	int							m_critIncrease;

	CriticalPowerUpSettings		m_criticalPowerUpSettings;

    Coroutine					m_damagePerSecRoutine;
    public Transform 			m_particlePos;

    [Header("Particle Systems")]
	public ParticleSystem 		m_lunarRayParticle;
	public ParticleSystem 		m_explosionParticle;

    [Header("Ritual Stuffs")]
    public Transform			m_glowingOrb;
    /// <summary>
    /// Captured from the wand at Init; every ritual starts the orb here.
    /// </summary>
    Vector3						m_glowingOrbStartPos;

    /// <summary>
    /// Indexed by GetTalentIndex, so it needs entries 0 through 3.
    /// </summary>
    public List<LunarParticleObject> lunarParticleList = new List<LunarParticleObject>();

    /// <summary>
    /// Hides the orb at the wand with local Z 0, then loads settings and recomputes timings,
    /// restarting an unfinished cooldown.
    /// </summary>
    public override void Init()
	{
		m_glowingOrb.gameObject.SetActive(false);

		m_glowingOrbStartPos = ManagerBase<PlayerManager>.Instance.m_player.m_wandShineTransform.position;
		m_glowingOrb.position = m_glowingOrbStartPos;
		m_glowingOrb.SetLocalPositionZ(0);


		m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.CriticalPowerUp);
		m_criticalPowerUpSettings = (CriticalPowerUpSettings)m_powerUpSettings;
		m_activationTime.SetUpdateCompleteCallback(Deactivate);

		// reinit the time
		m_actualDuration = CalculateActivationTime();
		m_actualCooldown = CalculateCooldownTime();

		if (m_cooldownTime.IsComplete() == false)
		{
			m_cooldownTime.Start();
		}

	}

	public override bool IsUnlocked()
	{
		return ((int)m_level > 0) ? true : false;
	}

	protected override float CalculateActivationTime ()
	{
		// E.g. 20 s with a 50 increase gives 20 * 1.5 = 30 s.
		return m_powerUpSettings.m_defaultDuration * (1 + ManagerBase<GlobalStatsManager>.Instance.m_skillCriticalDurationIncrease/100f);
	}

	protected override float CalculateCooldownTime ()
	{
		return m_powerUpSettings.m_defaultCooldown *
			(1 - ManagerBase<GlobalStatsManager>.Instance.m_skillCriticalCooldownReduce/100f);
	}

	/// <summary>
	/// Stat changes wait in PerformRitual, so the bonus applies about 0.5 s after activation.
	/// </summary>
	protected override void ActivateInternal()
	{
		StartCoroutine(PerformRitual());
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LUNAR_GLOW, 0);
	}

	/// <summary>
	/// Stops the current talent's particle, reverses the talent and subtracts the stored critical
	/// bonus.
	/// </summary>
	protected override void DeactivateInternal()
	{
		LunarParticleObject particle = lunarParticleList[GetTalentIndex()];
		particle.StopParticle();

		DeactivateTalent();
		ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureCriticalChanceIncrease, -m_critIncrease);
		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	/// <summary>
	/// Talent1's damage routine stops and the lunar particle fades; stat bonuses stay applied.
	/// </summary>
	protected override void PauseInternal()
	{
		if (m_activateTalent == TALENT_TYPE.Talent1 && m_damagePerSecRoutine != null)
		{
			StopCoroutine(m_damagePerSecRoutine);
		}

		LunarParticleObject particle = lunarParticleList[GetTalentIndex()];
		particle.StopParticle();
	}

	/// <summary>
	/// A fresh damage routine hits at once, before its first one-second wait.
	/// </summary>
	protected override void ResumeInternal()
	{
		if(m_activateTalent == TALENT_TYPE.Talent1)
		{
		    m_damagePerSecRoutine = StartCoroutine(DamagePerSecRoutine());
		}

		LunarParticleObject particle = lunarParticleList[GetTalentIndex()];
		particle.StartPlayParticle(1f, 0.3f, Ease.OutCubic);
	}

	public override void PrestigeDeactivate()
	{
		if (IsActivate)
		{
			Deactivate();
		}
		
		base.PrestigeDeactivate();
	}

    public override void SuperPrestigeDeactivate()
    {
        if (IsActivate)
        {
            Deactivate();
        }

        base.SuperPrestigeDeactivate();
    }

	/// <summary>
	/// Base plus a step per level above 1; base 5 and step 2 give 5 + 2 * 2 = 9 at level 3, and the
	/// base at levels 0 and 1.
	/// </summary>
	public int CalculateCriticalRate()
	{
		return m_criticalPowerUpSettings.m_criticalRateBase + Mathf.Max(0, (int)m_level -1) * m_criticalPowerUpSettings.m_criticalRateIncreasePerLevel;
	}

	public override string GetDescriptionDynamicValueString()
	{
		return CalculateCriticalRate().ToString();
	}

	protected override string GetNextLevelDifferenceValueString(int multiplier = 1)
	{
		return (m_criticalPowerUpSettings.m_criticalRateIncreasePerLevel * multiplier).ToString();
	}

	/// <summary>
	/// Talent1 starts a once-per-second damage routine; Talent2 and Talent3 add a global stat that
	/// DeactivateTalent subtracts.
	/// </summary>
	void ActivateTalent()
	{
		if (m_activateTalent == TALENT_TYPE.Talent1)
		{
			m_damagePerSecRoutine = StartCoroutine(DamagePerSecRoutine());
		}
		else if (m_activateTalent == TALENT_TYPE.Talent2)
		{
			ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.BossTimerSpeedReduce, m_criticalPowerUpSettings.m_bossTimerSlow);
			ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
		}
		else if (m_activateTalent == TALENT_TYPE.Talent3)
		{
			ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureCriticalDamageIncrease, m_criticalPowerUpSettings.m_criticalDmgBoost);
			ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
		}
	}

	void DeactivateTalent()
	{
		if (m_activateTalent == TALENT_TYPE.Talent1)
		{
			if(m_damagePerSecRoutine != null)
				StopCoroutine(m_damagePerSecRoutine);
		}
		else if (m_activateTalent == TALENT_TYPE.Talent2)
		{
			ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.BossTimerSpeedReduce, -m_criticalPowerUpSettings.m_bossTimerSlow);
			ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = false;
		}
		else if (m_activateTalent == TALENT_TYPE.Talent3)
		{
			ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureCriticalDamageIncrease, -m_criticalPowerUpSettings.m_criticalDmgBoost);
			ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = false;
		}
	}

	/// <summary>
	/// Each second deals three times the average creature damage scaled by the extra-damage
	/// percentage, e.g. 100 with 20 extra gives 300 * 1.2 = 360; invulnerable monsters are skipped
	/// but the loop keeps running.
	/// </summary>
	IEnumerator DamagePerSecRoutine()
	{
		while (true)
		{
			Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
			if (!monster.m_isInvulnerable)
			{
				BigNumber totalDmg = ManagerBase<CreatureManager>.Instance.m_averageDamage * 3;
				totalDmg *= (1 + ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg/100f);
				monster.DamageEnemy(totalDmg);
				Vector3 damageTextPos = monster.m_monsterDamageTextPivot.position;
				string damageText = CalculationSystem.ValueToString(totalDmg);
				ManagerBase<TextManager>.Instance.SpawnText(ref damageText, TEXT_TYPE.Normal, damageTextPos);
			}
			yield return new WaitForSeconds(1f);
		}
	}

    IEnumerator PerformRitual()
    {
        m_glowingOrb.position = m_glowingOrbStartPos;
        // show glowing orb
        m_glowingOrb.gameObject.SetActive(true);
        // The tween lasts 0.6 s, but the orb is hidden after 0.5 s.
        m_glowingOrb.DOMove(m_particlePos.position, 0.6f);

        yield return new WaitForSeconds(0.5f);

		// start particle effect
		m_explosionParticle.Play();
		LunarParticleObject particle = lunarParticleList[GetTalentIndex()];
		particle.StartPlayParticle(1f, 0.3f, Ease.OutCubic);

		m_glowingOrb.gameObject.SetActive(false);

		// Talent and critical bonus take effect only after the delay, together with the
		// recalculation flag.
		ActivateTalent();
		m_critIncrease = CalculateCriticalRate();
		ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureCriticalChanceIncrease, m_critIncrease);
		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	/// <summary>
	/// Maps None and Talent1 to Talent3 onto 0 to 3; any other value falls back to 0.
	/// </summary>
	public int GetTalentIndex()
	{
		if(m_activateTalent == TALENT_TYPE.None)
		{
			return 0;
		}
		else
		{
			if(m_activateTalent == TALENT_TYPE.Talent1)
			{
				return 1;
			}
			else if(m_activateTalent == TALENT_TYPE.Talent2)
			{
				return 2;
			}
			else if(m_activateTalent == TALENT_TYPE.Talent3)
			{
				return 3;
			}
		}
		return 0;
	}
}
