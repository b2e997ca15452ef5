/*
 * Base behaviour for power-ups: a level, settings, a talent choice and two timers, one for how
 * long the effect lasts and one for the cooldown. Activate, ActivateSpecial and ActivateOnInit
 * each mark the power-up active, copy the chosen talent into m_activateTalent, call the subclass
 * hook ActivateInternal and start timers; Deactivate returns to Inactive and calls
 * DeactivateInternal. The AbilityManager is told of each activation and deactivation. Prestige and
 * super prestige reset state and timers, and prestige also resets level and talents.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using DG.Tweening;

public class PowerUp : MonoBehaviour
{
    public enum STATE
    {
        Inactive,
        Active,
        ActiveSpecial
    }

    public enum TALENT_TYPE
    {
        None,
        Talent1,
        Talent2,
        Talent3
    }

    public ObscuredInt m_level;
    public PowerUpSettings m_powerUpSettings;
    public TimerCooldown m_cooldownTime;
    public TimerCooldown m_activationTime;

    protected STATE m_currentState;
    /// <summary>
    /// m_chosenTalent is what the player picked; m_activateTalent is a copy taken at activation, so
    /// changing the talent while active does not change what deactivation undoes.
    /// </summary>
    protected TALENT_TYPE m_chosenTalent;
    protected TALENT_TYPE m_activateTalent;

    public float m_actualCooldown;
    public float m_actualDuration;

    public bool IsActivate { get { return m_currentState == STATE.Active || m_currentState == STATE.ActiveSpecial; } }

    public ABILITY_TYPE AbilityType
    {
        get { return m_powerUpSettings.m_abilityType; }
    }

    public float DurationWithoutTalentBuff
    {
        get { return GetActivationTimeWithoutTalent(); }
    }

    public float ActualDuration
    {
        get
        {
            // Reading these properties recomputes the value and caches it in the public field as a
            // side effect.
            m_actualDuration = CalculateActivationTime();
            return m_actualDuration;
        }
    }

    public float ActualCooldown
    {
        get
        {
            m_actualCooldown = CalculateCooldownTime();
            return m_actualCooldown;
        }
    }

    public virtual void Init() { }

    public virtual void InitTimers(bool activeTimerOnResume = false)
    {
        // Timers are only created when missing, so timers already set, such as loaded ones, are
        // kept.
        if(m_cooldownTime == null)
        {
            m_cooldownTime = new TimerCooldown(true, true);
        }

        if (m_activationTime == null)
        {
            m_activationTime = new TimerCooldown(false, activeTimerOnResume);
        }
    }

    public virtual bool IsUnlocked()
    {
        return false;
    }

    protected virtual float GetActivationTimeWithoutTalent()
    {
        return CalculateActivationTime();
    }

    protected virtual float CalculateActivationTime()
    {
        return 1f;
    }

    protected virtual float CalculateCooldownTime()
    {
        return 1f;
    }

    public void LoadCooldownTime(DateTime dateTime)
    {
        m_cooldownTime.LoadOutTime(dateTime);
    }

    public void LoadRemainingTime(DateTime dt)
    {
        m_activationTime.LoadOutTime(dt);
    }

    public void ActivateOnInit()
    {
        // Each activation path returns early while active, so a second call does not run
        // ActivateInternal twice.
        if (IsActivate) return;
        m_currentState = STATE.Active;
        m_activateTalent = m_chosenTalent;
        ActivateInternal();

        m_actualDuration = CalculateActivationTime();
        // Here the duration goes to Start directly and the cooldown starts without a new out time,
        // unlike Activate, which sets both out times first.
        m_activationTime.Start((double)m_actualDuration);

        m_cooldownTime.Start();

        ManagerBase<AbilityManager>.Instance.OnAbilityActivated(this);
    }

    public void Activate()
    {
        if (IsActivate) return;
        m_currentState = STATE.Active;
        m_activateTalent = m_chosenTalent;
        ActivateInternal();

        m_actualDuration = CalculateActivationTime();
        m_activationTime.SetOutTime(m_actualDuration);
        m_activationTime.Start();

        m_actualCooldown = CalculateCooldownTime();
        m_cooldownTime.SetOutTime(m_actualCooldown);
        m_cooldownTime.Start();

        ManagerBase<AbilityManager>.Instance.OnAbilityActivated(this);
    }

    public void ActivateSpecial()
    {
        if (IsActivate) return;
        // ActivateInternal runs before the state is set on this path, so IsActivate is still false
        // inside it here, unlike the other two paths.
        m_activateTalent = m_chosenTalent;
        ActivateInternal();
        m_currentState = STATE.ActiveSpecial;

        m_actualDuration = CalculateActivationTime();
        // The special duration is half the normal one plus the fairy increase, e.g. 30 s with an
        // increase of 5 gives 15 + 5 = 20 s; no cooldown is started.
        m_actualDuration = (m_actualDuration * 0.5f) + ManagerBase<GlobalStatsManager>.Instance.m_fairySkillDurationIncrease;

        m_activationTime.SetOutTime(m_actualDuration);
        m_activationTime.Start();

        ManagerBase<AbilityManager>.Instance.OnAbilityActivated(this);
    }

    protected virtual void ActivateInternal() { }

    public virtual void Deactivate()
    {
        // Repeated calls, e.g. from a timer callback and a coroutine, run DeactivateInternal only
        // once.
        if (m_currentState == STATE.Inactive) return;
        m_currentState = STATE.Inactive;

        DeactivateInternal();
        ManagerBase<AbilityManager>.Instance.OnAbilityDeactivated(this);
    }

    protected virtual void PauseInternal() { }

    protected virtual void ResumeInternal() { }

    protected virtual void DeactivateInternal() { }

    public virtual void PrestigeDeactivate()
    {
        // Prestige does not call DeactivateInternal, so subclasses that hold stats or objects undo
        // them before calling this.
        m_level = 0;
        m_currentState = STATE.Inactive;
        m_cooldownTime.Reset();
        m_activationTime.Reset();
        m_chosenTalent = TALENT_TYPE.None;
        m_activateTalent = TALENT_TYPE.None;
    }

    public virtual void SuperPrestigeDeactivate()
    {
        // Unlike prestige, level and talents are kept.
        m_currentState = STATE.Inactive;
        m_cooldownTime.Reset();
        m_activationTime.Reset();
    }

    public void PauseResume()
    {
        // Only the activation timer is toggled, and only while active; the cooldown timer keeps
        // running.
        if (m_currentState == STATE.Active || m_currentState == STATE.ActiveSpecial)
        {
            if (m_activationTime.IsPaused)
            {
                ResumeInternal();
                m_activationTime.Resume();
            }
            else
            {
                PauseInternal();
                m_activationTime.Pause();
            }
        }
    }

    public void Pause()
    {
        if (m_currentState == STATE.Active || m_currentState == STATE.ActiveSpecial)
        {
            if (!m_activationTime.IsPaused)
            {
                PauseInternal();
                m_activationTime.Pause();
            }
        }
    }

    public void Resume()
    {
        if (m_currentState == STATE.Active || m_currentState == STATE.ActiveSpecial)
        {
            if (m_activationTime.IsPaused)
            {
                ResumeInternal();
                m_activationTime.Resume();
            }
        }
    }

    public void RecalculateCooldownTime()
    {
        m_cooldownTime.RecalculateTime();
    }

    public virtual string GetFormattedShortDescription()
    {
        // The dynamic value fills the {0} placeholder of the settings description.
        return string.Format(m_powerUpSettings.Description, GetDescriptionDynamicValueString());
    }

    public virtual string GetDescriptionDynamicValueString()
    {
        return string.Empty;
    }

    public virtual string GetFormattedNextLevelDifference(int multiplier=1)
    {
        return string.Format(m_powerUpSettings.NextLevelDescription, GetNextLevelDifferenceValueString(multiplier));
    }

    protected virtual string GetNextLevelDifferenceValueString(int multiplier=1)
    {
        return string.Empty;
    }

    public virtual void SetTalent(int talentId)
    {
        // The int is cast directly, so 0 is None and 1 to 3 are Talent1 to Talent3; the choice
        // takes effect at the next activation.
        m_chosenTalent = (TALENT_TYPE)talentId;
    }

    public virtual void SetTalent(TALENT_TYPE type)
    {
        m_chosenTalent = type;
    }

    public virtual TALENT_TYPE GetTalentId()
    {
        return m_chosenTalent;
    }
}
