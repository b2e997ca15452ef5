/*
 * Serializable slot pairing a battle position with a taken flag.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleSpawnPoint
{
    public Transform m_battlePoint;
    public bool m_taken;
}
