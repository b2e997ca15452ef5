/*
 * Special creature setting that adds a spawn interval reduction and an integer damage multiplier.
 */
using System;
using UnityEngine;


[Serializable]
public class EvmevanCrabBaseSetting : SpecialCreatureSlotBaseSetting
{
    public float m_spawnIntervalReduction;
    public int m_damageMultiplier;
}
