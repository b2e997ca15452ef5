/*
 * Creature base setting extended with a base spawn interval for special creatures.
 */
using System;
using UnityEngine;

[Serializable]
public class SpecialCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
    public float m_baseSpawnInterval;
}
