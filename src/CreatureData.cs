/*
 * Serializable record holding a creature's name, short key and GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class CreatureData
{
    public string m_name;
    public string m_shortKey;
    public GameObject m_creature;
}
