using System;
using UnityEngine;

/// <summary>
/// Base setting for the creatures of the game. Holds the basic stats.
/// </summary>
[Serializable]
public class CreatureSlotBaseSetting
{
    public int m_id;
    public CREATURE_TYPE m_type;
    public double m_baseCost;
    public string m_resourceName;

    public double m_baseDamage;
    public float m_baseSpeed;
    public int m_baseDodge;
    public int m_baseCriticalChance;
    public int m_baseCriticalDamage;
    public float m_baseChargeDamageMultiplier;

    /// <summary>
    /// Defaults to 1, the neutral value for a multiplier, so it changes nothing unless it is set.
    /// </summary>
    public float m_alternateDamageMultiplier = 1f;
}
