/*
 * Holds the guild boss and guild buff state and derives display values from it. Health is stored
 * as anti-cheat obscured ints and cast to int for the checks. The respawn and decay checks and
 * both timers compare stored dates with the server UTC time.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class GuildBoss
{
    public ObscuredInt m_bossHealth;
    public ObscuredInt m_maxHealth;
    public int m_bossKillCount;
    public DateTime m_nextSpawnDate;
    public string[] m_memberInCombatList = new string[0];
    public int m_buffLevel;
    public DateTime m_buffEndDate;
    public DateTime m_decayDate;

    public bool IsBossAlive
    {
        get { return (int)m_bossHealth > 0; }
    }

    public bool IsBossRespawnable
    {
        get { return MonoSingleton<TimeManager>.Instance.ServerUtcTime >= m_nextSpawnDate; }
    }

    public bool HasBuffDecayTimerReached
    {
        get { return MonoSingleton<TimeManager>.Instance.ServerUtcTime >= m_decayDate; }
    }

    public float BossHealthRatio
    {
        get
        {
            // A max health of 0 or less returns 0 instead of dividing by it.
            if ((int)m_maxHealth <= 0)
            {
                return 0f;
            }
            // The ratio is clamped, so health above the max still reads as 1.
            return Mathf.Clamp01((float)(int)m_bossHealth / (float)(int)m_maxHealth);
        }
    }

    public string BossHealthTxtFormat
    {
        get { return string.Format("{0}/{1}", m_bossHealth, m_maxHealth); }
    }

    public string BossRespawnTimerTxtFormat
    {
        get { return TimerFormat(m_nextSpawnDate); }
    }

    public string GuildBuffTimerTxtFormat
    {
        get { return TimerFormat(m_decayDate); }
    }

    public string GuildBuffDamageTxtFormat
    {
        get { return ManagerBase<GuildManager>.Instance.GetBuffDamageTxtFormat(); }
    }

    private string TimerFormat(DateTime endDate)
    {
        TimeSpan timerCount = endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        if (timerCount.TotalSeconds < 0)
        {
            return "00:00:00";
        }
        // Hours come from TotalHours, so spans over a day keep counting. For example, 1 day 2 h 5
        // min 9 s shows as 26:05:09. An end date in the past shows 00:00:00.
        return string.Format("{0}:{1}:{2}", ((int)timerCount.TotalHours).ToString("00"), timerCount.Minutes.ToString("00"), timerCount.Seconds.ToString("00"));
    }
}
