/*
 * Saves the player's core state: currencies, prestige and stage progress, boss flags, login and
 * play-time records, and several consent and promotion flags.
 */
using System;

/// <summary>
/// Player manager save data.
/// </summary>
public class PlayerManagerSaveData
{
    public BigNumber m_gold = new BigNumber();
    public string m_name;
    public int m_gem;
    public int m_relic;
    public int m_opal;
    public int m_prestigeLevel;
    public int m_prestigeRewardLevel;
    public int m_progress;
    public int m_key;
    public bool m_bossFight;
    public bool m_fightingBoss;
    public DateTime m_lastLoginDate;
    /// <summary>
    /// m_gold starts as a new BigNumber, but this field stays null until it is assigned.
    /// </summary>
    public BigNumber m_uncollectedOfflineGold;
    public DateTime Timestamp;
    public TimeSpan m_totalPlayTime;
    public bool m_cheat; // is cheater or not 
    public bool m_preRegisterClaim;
    public bool m_rateMe;
    public DateTime m_lastWatchCPDate;
    public DateTime m_lastWatchADInterstitialDate;
    public bool m_privacyPolicy;
    public bool m_pass;
}
