/*
 * Runs a timed ability that, while active, adds to the global critical extra damage stat for auto
 * creatures and applies one of four talent variants chosen by m_activateTalent. Init loads the
 * settings and clones one particle object per talent under this transform. It also wires the
 * activation timer to Deactivate. ActivateInternal applies the talent and then the damage stat,
 * and DeactivateInternal subtracts the same amounts in the same branches. Each activation
 * therefore needs exactly one matching deactivation for the global stats to return to their
 * earlier values. Pausing and resuming only move the active talent's particle off and onto the
 * queen hive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtraAutoCreaturePowerUp : PowerUp
{
  /// <summary>
  /// Amount added to the stat on activation, kept so DeactivateInternal subtracts exactly that
  /// value even if m_level changed meanwhile.
  /// </summary>
  private int m_damageBuff;
  /// <summary>
  /// Percentage duration bonus; only the Talent2 branch sets it, DeactivateTalent resets it to 0,
  /// and CalculateActivationTime multiplies it in.
  /// </summary>
  private float m_durationBuff;
  /// <summary>
  /// One particle per TALENT_TYPE key; Init may run only once per instance, since Dictionary.Add
  /// throws on a key that is already present.
  /// </summary>
  private Dictionary<TALENT_TYPE, GameObject> _particleTable = new Dictionary<TALENT_TYPE, GameObject>();
  private ExtraAutoCreaturePowerUpSettings m_extraAutoCreaturePowerUpSettings;

  public override void Init()
  {
    this.m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.ExtraAutoCreaturePowerUp);
    this.m_extraAutoCreaturePowerUpSettings = (ExtraAutoCreaturePowerUpSettings) this.m_powerUpSettings;
    // Each settings particle is cloned so this power-up owns its own objects;
    // RemoveParticleFromQueen parents them back here.
    this._particleTable.Add(TALENT_TYPE.None, UnityEngine.Object.Instantiate<GameObject>(this.m_extraAutoCreaturePowerUpSettings.m_talentlessParticle));
    this._particleTable.Add(TALENT_TYPE.Talent1, UnityEngine.Object.Instantiate<GameObject>(this.m_extraAutoCreaturePowerUpSettings.m_talent1Particle));
    this._particleTable.Add(TALENT_TYPE.Talent2, UnityEngine.Object.Instantiate<GameObject>(this.m_extraAutoCreaturePowerUpSettings.m_talent2Particle));
    this._particleTable.Add(TALENT_TYPE.Talent3, UnityEngine.Object.Instantiate<GameObject>(this.m_extraAutoCreaturePowerUpSettings.m_talent3Particle));
    foreach (KeyValuePair<TALENT_TYPE, GameObject> particle in this._particleTable)
      particle.Value.transform.SetParent(this.transform);
    // When the activation timer completes it calls Deactivate, ending the effect.
    this.m_activationTime.SetUpdateCompleteCallback(new Callback(this.Deactivate));
    this.m_actualDuration = this.CalculateActivationTime();
    this.m_actualCooldown = this.CalculateCooldownTime();
    // The cooldown timer is started only while it has not completed; a finished cooldown is left
    // alone.
    if (this.m_cooldownTime.IsComplete())
      return;
    this.m_cooldownTime.Start();
  }

  public override bool IsUnlocked()
  {
    return (int) this.m_level > 0;
  }

  protected override float GetActivationTimeWithoutTalent()
  {
    // Duration with only the global percentage: default 10 and increase 20 give 10 * (0.2 + 1) =
    // 12.
    return (float) ((double) this.m_powerUpSettings.m_defaultDuration * ((double) ManagerBase<GlobalStatsManager>.Instance.m_skillExtraAutoDurationIncrease / 100.0 + 1.0));
  }

  protected override float CalculateActivationTime()
  {
    // Same as GetActivationTimeWithoutTalent times (m_durationBuff / 100 + 1): default 10,
    // increase 20 and buff 50 give 10 * 1.2 * 1.5 = 18.
    return (float) ((double) this.m_powerUpSettings.m_defaultDuration * ((double) ManagerBase<GlobalStatsManager>.Instance.m_skillExtraAutoDurationIncrease / 100.0 + 1.0) * ((double) this.m_durationBuff / 100.0 + 1.0));
  }

  protected override float CalculateCooldownTime()
  {
    // Percentage reduction: default 60 and reduce 25 give 60 * 0.75 = 45; a reduce value of 100 or
    // more gives zero or a negative time.
    return (float) ((double) this.m_powerUpSettings.m_defaultCooldown * (1.0 - (double) ManagerBase<GlobalStatsManager>.Instance.m_skillExtraAutoCooldownReduce / 100.0));
  }

  protected override void ActivateInternal()
  {
    this.ActivateTalent();
    this.gameObject.SetActive(true);
    // Computed when the ability starts and stored, so the amount removed later is the amount added
    // here.
    this.m_damageBuff = this.CalculateDamageIncrease();
    ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllAutoCreatureCriticalExtraDamage, this.m_damageBuff);
    ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
  }

  private void ActivateTalent()
  {
    // Only creatures in the pool at this moment receive an effect; GetAttachEffectToAttach gives
    // the same per-talent choice.
    List<AutoCreature> autoCreaturePool = ManagerBase<CreatureManager>.Instance.m_autoCreaturePool;
    if (this.m_activateTalent == TALENT_TYPE.Talent1)
    {
      // The same setting value is subtracted in DeactivateTalent, so the setting must not change
      // while the ability runs.
      ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllAutoCreatureSpawnSpeedIncrease, this.m_extraAutoCreaturePowerUpSettings.m_spawnRateBoost);
      ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
      for (int index = 0; index < autoCreaturePool.Count; ++index)
      {
        AttachEffect m_attachEffect = ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.FirstTalentBuff);
        autoCreaturePool[index].AttachEffect(m_attachEffect);
      }
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent2)
    {
      // Talent2 changes no global stat; it only stores the duration bonus.
      this.m_durationBuff = this.m_extraAutoCreaturePowerUpSettings.m_skillDurationBoost;
      for (int index = 0; index < autoCreaturePool.Count; ++index)
      {
        AttachEffect m_attachEffect = ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.SecondTalentBuff);
        autoCreaturePool[index].AttachEffect(m_attachEffect);
      }
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent3)
    {
      ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureDamageVsBoss, this.m_extraAutoCreaturePowerUpSettings.m_damageVsBossBoost);
      ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
      for (int index = 0; index < autoCreaturePool.Count; ++index)
      {
        AttachEffect m_attachEffect = ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.ThirdTalentBuff);
        autoCreaturePool[index].AttachEffect(m_attachEffect);
      }
    }
    else
    {
      for (int index = 0; index < autoCreaturePool.Count; ++index)
      {
        AttachEffect m_attachEffect = ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.BasicAutoCreatureBuff);
        autoCreaturePool[index].AttachEffect(m_attachEffect);
      }
    }
    // The active talent's particle moves to the queen hive; RemoveParticleFromQueen returns it
    // here.
    this.AttachParticleToQueen(this._particleTable[this.m_activateTalent]);
  }

  private void DeactivateTalent()
  {
    if (this.m_activateTalent == TALENT_TYPE.Talent1)
    {
      ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllAutoCreatureSpawnSpeedIncrease, -this.m_extraAutoCreaturePowerUpSettings.m_spawnRateBoost);
      ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
      // After the spawn-speed bonus is removed, the queen hive's spawner timer is refreshed.
      ManagerBase<PlayerManager>.Instance.m_queenHive.RefreshSpawnerTimer();
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent2)
    {
      this.m_durationBuff = 0.0f;
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent3)
    {
      ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllCreatureDamageVsBoss, -this.m_extraAutoCreaturePowerUpSettings.m_damageVsBossBoost);
      ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    }
    // Every branch, including no talent, ends by taking the particle off the queen.
    this.RemoveParticleFromQueen(this._particleTable[this.m_activateTalent]);
  }

  protected override void PauseInternal()
  {
    this.RemoveParticleFromQueen(this._particleTable[this.m_activateTalent]);
  }

  protected override void ResumeInternal()
  {
    this.AttachParticleToQueen(this._particleTable[this.m_activateTalent]);
  }

  protected override void DeactivateInternal()
  {
    this.DeactivateTalent();
    // Stats are undone in the reverse order of ActivateInternal: talent first, then the stored
    // damage amount, then the effects on every pooled creature.
    ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllAutoCreatureCriticalExtraDamage, -this.m_damageBuff);
    ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    List<AutoCreature> autoCreaturePool = ManagerBase<CreatureManager>.Instance.m_autoCreaturePool;
    for (int index = 0; index < autoCreaturePool.Count; ++index)
      autoCreaturePool[index].RemoveEffect();
  }

  public override void PrestigeDeactivate()
  {
    // A running ability is deactivated before the base prestige reset, so its stat changes are
    // removed first.
    if (this.IsActivate)
      this.Deactivate();
    base.PrestigeDeactivate();
  }

  public override void SuperPrestigeDeactivate()
  {
    if (this.IsActivate)
      this.Deactivate();
    base.SuperPrestigeDeactivate();
  }

  public int CalculateDamageIncrease()
  {
    // Base plus one increment per level above 1: base 50, per level 10 and m_level 4 give 50 + 3 *
    // 10 = 80; levels 0 and 1 both give the base alone.
    return this.m_extraAutoCreaturePowerUpSettings.m_damageIncreaseBase + Mathf.Max(0, (int) this.m_level - 1) * this.m_extraAutoCreaturePowerUpSettings.m_damageIncreasePerLevel;
  }

  public override string GetDescriptionDynamicValueString()
  {
    return this.CalculateDamageIncrease().ToString();
  }

  protected override string GetNextLevelDifferenceValueString(int multiplier = 1)
  {
    // Per-level increase times multiplier, e.g. 10 * 5 = 50.
    return (this.m_extraAutoCreaturePowerUpSettings.m_damageIncreasePerLevel * multiplier).ToString();
  }

  public void AttachParticleToQueen(GameObject obj)
  {
    ManagerBase<PlayerManager>.Instance.m_queenHive.AttachNewParticle(obj);
  }

  public void RemoveParticleFromQueen(GameObject obj)
  {
    // The hive's particle state is reset first; then the object is parented back under this
    // power-up and its ParticleSystem stopped.
    ManagerBase<PlayerManager>.Instance.m_queenHive.ResetParticle();
    ManagerBase<PlayerManager>.Instance.m_queenHive.RemoveEffectParticle();
    obj.transform.SetParent(this.transform);
    obj.GetComponent<ParticleSystem>().Stop();
  }

  public AttachEffect GetAttachEffectToAttach()
  {
    // Same branch choice as ActivateTalent; None and any other value get the basic buff.
    if (this.m_activateTalent == TALENT_TYPE.Talent1)
      return ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.FirstTalentBuff);
    if (this.m_activateTalent == TALENT_TYPE.Talent2)
      return ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.SecondTalentBuff);
    return this.m_activateTalent == TALENT_TYPE.Talent3 ? ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.ThirdTalentBuff) : ManagerBase<AttachEffectManager>.Instance.GetAttachEffect(ATTACH_EFFECT.BasicAutoCreatureBuff);
  }
}
