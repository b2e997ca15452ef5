/*
 * Runs a timed ability that, while active, hits the current monster at a fixed interval using a
 * random creature slot's damage, with a rain particle effect and a looping sound. Init loads
 * settings and makes the activation timer call Deactivate when it completes. ActivateInternal
 * applies the chosen talent and starts the effects, and DeactivateInternal undoes both. Update
 * adds up frame time and calls DamageMonster once per interval, skipping frames while the ability
 * is inactive or paused. Talent flags set at activation change damage, gold and particle rate
 * inside the hit path.
 */
using System.Collections;
using UnityEngine;

public class AutoSpawnPowerUp: PowerUp
{
	/// <summary>
	/// Seconds since the last hit; Update adds Time.deltaTime and resets it to 0 after each hit.
	/// </summary>
	float				m_spawnTimer;
	float				m_spawnDuration;

	/// <summary>
	/// Index 0 holds None, which DamageMonster never picks because it draws only from index 1
	/// upward.
	/// </summary>
	CREATURE_TYPE[]		m_creatureTypes;

	public ParticleSystem				m_autoSpawnParticle;

	AutoSpawnPowerUpSettings			m_autoSpawnPowerUpSettings;


	public ParticleSystem				m_deathSpawnParticle;

	/// <summary>
	/// Guards SimulateRainMove so only one drift routine runs at a time; the routine clears it when
	/// it ends.
	/// </summary>
	bool								m_rainIsMoving;

	/// <summary>
	/// True only while Talent1 is active, adding the activation damage bonus in DamageMonster.
	/// </summary>
	bool								m_talentBoostDmg;
	/// <summary>
	/// True only while Talent3 is active, granting gold on every hit in DamageMonster.
	/// </summary>
	bool 								m_talentGoldDrop;

	[Header("Gradients")]
	public Color 						noTalentColor;
	public Color firstTalentColor;
	public Color secondTalentColor;
	public Color thirdTalentColor;

	Coroutine							m_checkUmbraKilledRoutine;

	/// <summary>
	/// Emission rate restored when Talent1 ends, since activation tripled the live rate.
	/// </summary>
	const int							_initialRate = 30;

	LoopAudioSource                     m_loopAudioSource;


	/// <summary>
	/// An unfinished cooldown is restarted so it keeps counting; duration and cooldown are
	/// recomputed from the current global stats.
	/// </summary>
	public override void Init()
	{
		particles = new ParticleSystem.Particle[partSys.maxParticles];
		m_creatureTypes = new CREATURE_TYPE[] { CREATURE_TYPE.None, CREATURE_TYPE.TypeA, CREATURE_TYPE.TypeB, CREATURE_TYPE.TypeC };
		m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.AutoSpawnPowerUp);
		m_autoSpawnPowerUpSettings = (AutoSpawnPowerUpSettings)m_powerUpSettings;
		m_activationTime.SetUpdateCompleteCallback(Deactivate);

		// reinit the time
		m_actualDuration = CalculateActivationTime();
		m_actualCooldown = CalculateCooldownTime();

		if(m_cooldownTime.IsComplete() == false)
		{
			m_cooldownTime.Start();
		}
			
	}

	public override bool IsUnlocked()
	{
		return ((int)m_level > 0) ? true : false;
	}

	/// <summary>
	/// Scales the base duration by a global percentage, e.g. 30 s with a 50 increase gives 30 * 1.5
	/// = 45 s.
	/// </summary>
	protected override float CalculateActivationTime ()
	{
		return m_powerUpSettings.m_defaultDuration * (1 + ManagerBase<GlobalStatsManager>.Instance.m_skillAutoSpawnDurationIncrease/100f);
	}

	/// <summary>
	/// Shrinks the base cooldown by a global percentage, e.g. 600 s with a 20 reduction gives 600 *
	/// 0.8 = 480 s.
	/// </summary>
	protected override float CalculateCooldownTime ()
	{
		return m_powerUpSettings.m_defaultCooldown *
			(1 - ManagerBase<GlobalStatsManager>.Instance.m_skillAutoSpawnCooldownReduce/100f);
	}

	/// <summary>
	/// The talent is applied before Play so its colour and rate hold from the first particle; the
	/// timer starts at 0, so the first hit lands one interval after activation.
	/// </summary>
	protected override void ActivateInternal()
	{
		ActivateTalent();

		m_spawnDuration = CalculateSpawnDuration();
		m_spawnTimer = 0;
		m_autoSpawnParticle.transform.SetPositionZ(-340);
		m_autoSpawnParticle.Play();

		m_loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.LIGHT_SHOWER_BEAM, 0);
    }

    /// <summary>
    /// Reverses the talent, stops the rain and returns the loop sound obtained at activation.
    /// </summary>
    protected override void DeactivateInternal()
	{
		DeactivateTalent();
		m_autoSpawnParticle.Stop();
		ManagerBase<AudioManager>.Instance.ReturnAudioObject(m_loopAudioSource);
	}

	/// <summary>
	/// Deactivate runs first so talent changes and audio are undone before the base reset.
	/// </summary>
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
	/// Each branch sets its particle colour; Talent1 triples the emission and copies it to the
	/// death particle, Talent2 subscribes to monster deaths, Talent3 turns on gold per hit.
	/// </summary>
	void ActivateTalent()
	{
		if (m_activateTalent == TALENT_TYPE.Talent1)
		{
			SetParticleColor(firstTalentColor);
			var emission = m_autoSpawnParticle.emission;
			var deathEmission = m_deathSpawnParticle.emission;
			emission.rateOverTime = emission.rateOverTime.constant * 3;
			deathEmission.rateOverTime = emission.rateOverTime;
			m_talentBoostDmg = true;
		}
		else if (m_activateTalent == TALENT_TYPE.Talent2)
		{
			SetParticleColor(secondTalentColor);
			ManagerBase<MonsterManager>.Instance.m_onMonsterDied += OnDeathMonsterTalent;
		}
		else if (m_activateTalent == TALENT_TYPE.Talent3)
		{
			SetParticleColor(thirdTalentColor);
			m_talentGoldDrop = true;
		}
		else
		{
			SetParticleColor(noTalentColor);
		}
	}

	/// <summary>
	/// Undoes the branch ActivateTalent took, so m_activateTalent must stay the same between the
	/// two calls; Talent1 resets the rate to the fixed _initialRate.
	/// </summary>
	void DeactivateTalent()
	{
		if (m_activateTalent == TALENT_TYPE.Talent1)
		{
			var emission = m_autoSpawnParticle.emission;
			var deathEmission = m_deathSpawnParticle.emission;
			emission.rate = _initialRate;
			deathEmission.rate = emission.rate;
			m_talentBoostDmg = false;
		}
		else if (m_activateTalent == TALENT_TYPE.Talent2)
		{
			ManagerBase<MonsterManager>.Instance.m_onMonsterDied -= OnDeathMonsterTalent;
		}
		else if (m_activateTalent == TALENT_TYPE.Talent3)
		{
			m_talentGoldDrop = false;
		}
	}

	/// <summary>
	/// Damage also halts while paused, because Update returns early when the activation timer is
	/// paused.
	/// </summary>
	protected override void PauseInternal()
	{
		m_autoSpawnParticle.Stop();
	}

	protected override void ResumeInternal()
	{
		m_autoSpawnParticle.Play();
	}

	/// <summary>
	/// Talent2 handler: each monster death adds 20 charge.
	/// </summary>
	void OnDeathMonsterTalent()
	{
		ManagerBase<CreatureManager>.Instance.AddChargeCount(20);
	}

	/// <summary>
	/// Reciprocal of hits per second; 4 per second gives 0.25 s.
	/// </summary>
	public float CalculateSpawnDuration()
	{
		float duration = 1 / m_autoSpawnPowerUpSettings.m_spawnsPerSecond;
		return duration;
	}

	/// <summary>
	/// Grows linearly from level 2; with 10 percent per level, level 4 gives 1 + 0.1 * 3 = 1.3, and
	/// levels 0 and 1 give 1.
	/// </summary>
	public float CalculateMultiplier()
	{
		float bonusPerLevel = m_autoSpawnPowerUpSettings.m_damageIncreasePerLevel / 100f;
		float multiplier = 1 + bonusPerLevel * Mathf.Max(0, (int)m_level-1);
		return multiplier;
	}

	/// <summary>
	/// Talent3 gold is granted before the invulnerability check, so it comes even on hits that deal
	/// no damage.
	/// </summary>
	void DamageMonster()
	{
		// Int Random.Range excludes the upper bound, so the index is 1, 2 or 3.
		int randomIndex = Random.Range(1, m_creatureTypes.Length);
		CREATURE_TYPE type = m_creatureTypes[randomIndex];
		CreatureSlot creature = ManagerBase<CreatureManager>.Instance.GetCreatureSlot(type);

		Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;

		if (m_talentGoldDrop)
		{
			BigNumber gold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold();
			// Percentage of the current level's monster gold, e.g. 5 gives 5 percent.
			gold *= m_autoSpawnPowerUpSettings.m_goldDropPercentPerHit;
			gold /= 100;

			ManagerBase<PlayerManager>.Instance.AddGold(gold);
			SpawnParticleGoldAtBottom(gold);
		}

		if (!monster.m_isInvulnerable)
		{
			BigNumber totalDmg = creature.m_finalDamage;
			totalDmg *= (1 + ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg/100f);
			totalDmg *= CalculateMultiplier();
			if (m_talentBoostDmg)
			{
				totalDmg *= (1f + (m_autoSpawnPowerUpSettings.m_damageIncreaseWhenActivate/100f));
			}

			// Rolls 0 to 99; a roll at or below the chance is critical, so a chance of 25 succeeds
			// on 26 of 100 rolls.
			var isCritical = Random.Range(0, 100) <= creature.m_finalCriticalChance ? true : false;

			if (isCritical)
			{
				// The critical multiplier applies first, then the flat extra critical damage is
				// added.
				totalDmg = totalDmg * creature.FinalCriticalDamageMultiplier + creature.m_finalCriticalExtraDamage;
				string damageText = CalculationSystem.ValueToString(totalDmg);
				ManagerBase<TextManager>.Instance.SpawnText(ref damageText, TEXT_TYPE.Critical, monster.m_monsterDamageTextPivot.position);
			}
			else
			{
				string damageText = CalculationSystem.ValueToString(totalDmg);
				ManagerBase<TextManager>.Instance.SpawnText(ref damageText, TEXT_TYPE.Normal, monster.m_monsterDamageTextPivot.position);
			}
			
			monster.DamageEnemy(totalDmg);
		}
	}

	/// <summary>
	/// Rounded percentage, e.g. 1.3 shows as 130.
	/// </summary>
	public override string GetDescriptionDynamicValueString()
	{
		float multiplier = CalculateMultiplier() * 100f;
		multiplier = Mathf.Round(multiplier);
		return multiplier.ToString();
	}

	protected override string GetNextLevelDifferenceValueString(int multiplier = 1)
	{
		return (m_autoSpawnPowerUpSettings.m_damageIncreasePerLevel * multiplier).ToString();
	}

	void SimulateRainMove() {
		if(!m_rainIsMoving) {
			m_rainIsMoving = true;
			StartCoroutine(SimulateRainMoveRoutine());
		}
	}

	public void MoveRain() {
		var moveModule = m_autoSpawnParticle.velocityOverLifetime;
		moveModule.x = -5;
		var deathMoveModule = m_deathSpawnParticle.velocityOverLifetime;
		deathMoveModule.x = -5;
	}
	public void StopRainMove()
	{
		var moveModule = m_autoSpawnParticle.velocityOverLifetime;
		moveModule.x = 3;
		var deathMoveModule = m_deathSpawnParticle.velocityOverLifetime;
		deathMoveModule.x = 0;
	}

	/// <summary>
	/// While the stage is not Running both systems drift left at -2; afterwards the rain's saved X
	/// velocity is restored and the death particle is set to 0.
	/// </summary>
	IEnumerator SimulateRainMoveRoutine() {
		var velModule = m_autoSpawnParticle.velocityOverLifetime;
		var storedX = velModule.x;
		var deathVelModule = m_deathSpawnParticle.velocityOverLifetime;
		velModule.x = -2;
		deathVelModule.x = -2;

		while(ManagerBase<StageManager>.Instance.m_currState != StageManager.STATE.Running) {
			yield return null;
		}

		velModule.x = storedX;
		deathVelModule.x = 0;
		m_rainIsMoving = false;
	}

	void SetParticleColor(Color color) {
		m_autoSpawnParticle.startColor = color;
		m_deathSpawnParticle.startColor = color;
	}

	/// <summary>
	/// Coins start at the spawn point's height with a random X from -3 to 3, only for a positive
	/// amount.
	/// </summary>
	void SpawnParticleGoldAtBottom(BigNumber gold)
	{
		Vector3 spawnVec = ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position;
		spawnVec.x = Random.Range(-3f,3f);
		if(gold > 0)
		{
			ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(gold, 1, spawnVec,
				ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
		}
	}

	/// <summary>
	/// At most one hit fires per frame and the timer resets to 0, dropping leftover time; with a
	/// 0.25 s interval and 0.3 s frames, a hit fires every frame, 0.3 s apart.
	/// </summary>
	void Update()
	{
		if (IsActivate == false)
			return;

		if(IsActivate && m_activationTime.IsPaused == true)
			return;

		// Stage movement starts the leftward drift, which ends by itself once the stage is Running
		// again.
		if(ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Moving)
		{
			SimulateRainMove();
		}

		m_spawnTimer += Time.deltaTime;
		if(m_spawnTimer > m_spawnDuration)
		{
			DamageMonster();
			m_spawnTimer = 0;
		}
	}

	public ParticleSystem partSys;
	ParticleSystem.Particle[] particles;
	private float lowestLifetime = 99;
	void CheckForParticleGold()
	{
		if(m_talentGoldDrop == false)
			return;

		if(partSys.particleCount == 0)
			return;
		int count = partSys.GetParticles(particles);

		float lifetime;
		int youngestIndex = GetYoungestParticle(count, particles, out lifetime);
		if(lowestLifetime > lifetime)
		{
			BigNumber gold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold();
			gold *= m_autoSpawnPowerUpSettings.m_goldDropPercentPerHit;
			gold /= 100;

			ManagerBase<PlayerManager>.Instance.AddGold(gold, false);
			if (gold > 0)
			{
				ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(gold, 1, particles[youngestIndex].position,
					ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
			}
		}
		lowestLifetime = lifetime;
	}

	int GetYoungestParticle(int numPartAlive, ParticleSystem.Particle[] particles, out float lifetime)
	{
		int youngestIndex = 0;
		for (int i = 0; i < numPartAlive; i++)
		{
			if(i == 0)
			{
				youngestIndex = 0;
			}
			else
			{
				if (particles[i].remainingLifetime > particles[youngestIndex].remainingLifetime)
				{
					youngestIndex = i;
				}
			}
		}

		lifetime = particles[youngestIndex].startLifetime - particles[youngestIndex].remainingLifetime;

		return youngestIndex;
	}
}
